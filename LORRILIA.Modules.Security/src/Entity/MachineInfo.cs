/*
 * Plain holder for an operating system's description, system directory and architecture, each
 * settable without checks.
 */
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.Security.Entity
{
    internal class MachineInfo
    {
        /// <summary>
        /// Get Operation System Description.
        /// </summary>
        public string OSDescription { get; set; }

        public string SystemDirectory { get; set; }

        public CPUArchitecture OSArchitecture { get; set; }
    }
}
