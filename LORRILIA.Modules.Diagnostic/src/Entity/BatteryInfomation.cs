/*
 * Battery status as nine boolean flags, returned by the library loader of IBatteryIdeaData. Being
 * a struct, it is copied on assignment, and every flag defaults to false.
 */
namespace LORRILIA.Modules.Diagnostic.Entity
{
    internal struct BatteryInfomation
    {
        public bool FCC_RUNNING;
        public bool MAIN_BAT_BAD;
        public bool SECOND_BAT_BAD;
        public bool STORAGE_MODE;
        public bool ILLEGAL_BAT;
        public bool BAT_FAILURE;
        public bool BAT_72HRs;
        public bool FAST_CHARGE;
        public bool RESERVED_GET_MODE;
    }
}
