/*
 * Holds SMBIOS system data as strings, together with a list of memory module records.
 */
using System.Collections.Generic;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class FPSMBiosInfo
    {
        public string ChassisType { get; set; }
        public string MachineType { get; set; }
        public string MachineTypeExtension { get; set; }
        public string Manufacturer { get; set; }
        public string MTM { get; set; }
        public string SN { get; set; }
        /// <summary>
        /// The nullable numeric fields, here and in FPSMBiosMemoryDevice, keep "not reported" apart
        /// from an actual zero. MemoryDevices is null until assigned.
        /// </summary>
        public long? MaxMemoryCapacity { get; set; }
        public List<FPSMBiosMemoryDevice> MemoryDevices { get; set; }
    }

    class FPSMBiosMemoryDevice
    {
        public string FormFactor { get; set; }
        public string DeviceLocator { get; set; }
        public string BankLocator { get; set; }
        public string MemoryType { get; set; }
        public int? Speed { get; set; }
        public string MemoryManufacturer { get; set; }
        public long? Size { get; set; }
        public string SerialNumber { get; set; }
    }
}
