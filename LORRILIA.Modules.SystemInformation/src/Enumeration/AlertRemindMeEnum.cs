/*
 * Int codes for reminder intervals, ordered from TOMORROW at 0 to NEVER at 5, with ALWAYS set
 * apart as -1.
 */
namespace LORRILIA.Modules.SystemInformation.Enumeration
{
    /// <summary>
    /// Alert remindme enum
    /// </summary>
    static class AlertRemindMeEnum
    {
        public const int ALWAYS = -1;
        public const int TOMORROW = 0;
        public const int TWO_DAYS = 1;
        public const int FIVE_DAYS = 2;
        public const int WEEK = 3;
        public const int MONTH = 4;
        public const int NEVER = 5;        
    }
}
