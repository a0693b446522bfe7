/*
 * Machine identity and memory layout record: strings for chassis, machine type and serial, a
 * nullable maximum memory capacity, and a list of FPSMBiosMemoryDevice entries. Being nullable
 * lets "not reported" stay distinct from zero.
 */
using System.Collections.Generic;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class FPSMBiosInfo
    {
        #region Properties
        public string ChassisType { get; set; }
        public string MachineType { get; set; }
        public string MachineTypeExtension { get; set; }
        public string Manufacturer { get; set; }
        public string MTM { get; set; }
        public string SN { get; set; }
        public long? MaxMemoryCapacity { get; set; }
        public List<FPSMBiosMemoryDevice> MemoryDevices { get; set; }
        #endregion
    }
}
