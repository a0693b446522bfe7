/*
 * Minimal OS description: a description string, the system directory path, and the OS architecture
 * as a CPUArchitectureEnum value.
 */
using LORRILIA.Modules.SystemInformation.Enumeration;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class MachineInfo
    {
        public string OSDescription { get; set; }
        public string SystemDirectory { get; set; }
        public CPUArchitectureEnum OSArchitecture { get; set; }
    }
}
