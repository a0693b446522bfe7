/*
 * Fixed category strings, one per monitored area such as disk space, memory, backup, battery,
 * firewall or warranty. The class shares every constant name with AlertImage and ModuleType, so
 * one name picks a matching category, image and screen.
 */
namespace LORRILIA.Core.Helper
{
    public static class AlertCategoryType
    {
        public const string HARD_DRIVE = "HDFreeSpace";
        public const string MEMORY = "MemoryPerformance";
        public const string BACKUP = "BackupPerformance";
        public const string SOFTWARE_UPDATE = "SoftwareUpdatePerformance";
        public const string BATTERY = "BatteryPerformance";
        public const string VIRUS_PROTECTION = "VirusProtectionPerformance";
        public const string WARRANTY = "WarrantyPerformance";
        public const string FIREWALL = "FirewallPerformance";
        /// <summary>
        /// HARDWARE_SCAN's value is built from a different word than its constant name.
        /// </summary>
        public const string HARDWARE_SCAN = "DiagnosticPerformance";
        /// <summary>
        /// HARD_DRIVE and DEVICE_MANAGER are the only values without the Performance suffix.
        /// </summary>
        public const string DEVICE_MANAGER = "DeviceManager";
        public const string RECOVERY_MEDIA = "RecoveryMediaPerformance";
        public const string PRODUCT_REGISTRATION = "ProductRegistrationPerformance";
        public const string PREDICTIVE = "PredictivePerformance";
        public const string SYSTEM_MONITOR = "SystemMonitorPerformance";
    }
}
