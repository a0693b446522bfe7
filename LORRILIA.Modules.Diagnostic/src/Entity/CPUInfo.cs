/*
 * Holds one processor's identity, core count and logical processor count, all as strings, plus an
 * ERRO text field.
 */
namespace LORRILIA.Modules.Diagnostic.Entity
{
    class CPUInfo
    {
        public string DeviceID { get; set; }
        public string Name { get; set; }
        public string Manufacturer { get; set; }
        public string Core { get; set; }
        public string NumberOfLogicalProcessors { get; set; }
        public string ERRO { get; set; }

    }
}
