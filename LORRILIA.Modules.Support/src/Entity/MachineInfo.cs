using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.Support.Entity
{
    internal class MachineInfo
    {
        public string OSDescription { get; set; }
        public string SystemDirectory { get; set; }
        public CPUArchitecture OSArchitecture { get; set; }
    }
}
