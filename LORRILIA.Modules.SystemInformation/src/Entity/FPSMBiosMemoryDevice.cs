/*
 * One memory device entry used by FPSMBiosInfo. Speed and Size are nullable, so a missing reading
 * stays null instead of becoming zero; every other field is a string.
 */
namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class FPSMBiosMemoryDevice
    {
        #region Properties
        public string FormFactor { get; set; }
        public string DeviceLocator { get; set; }
        public string BankLocator { get; set; }
        public string MemoryType { get; set; }
        public int? Speed { get; set; }
        public string MemoryManufacturer { get; set; }
        public long? Size { get; set; }
        public string SerialNumber { get; set; }
        #endregion
    }
}
