/*
 * Image key strings for alerts, one per category, all ending in Alert. Each uses the same constant
 * name as AlertCategoryType and ModuleType.
 */
namespace LORRILIA.Core.Helper
{
    public static class AlertImage
    {
        public const string HARD_DRIVE = "hardDriveAlert";
        public const string MEMORY = "memoryAlert";
        public const string BACKUP = "backupAlert";
        public const string SOFTWARE_UPDATE = "softwareUpdateAlert";
        public const string BATTERY = "batteryAlert";
        public const string VIRUS_PROTECTION = "virusProtectionAlert";
        public const string WARRANTY = "warrantyAlert";
        public const string FIREWALL = "firewallAlert";
        /// <summary>
        /// HARDWARE_SCAN uses a shortened key rather than one built from its constant name.
        /// </summary>
        public const string HARDWARE_SCAN = "diagAlert";
        public const string DEVICE_MANAGER = "deviceManagerAlert";
        public const string RECOVERY_MEDIA = "recoveryMediaAlert";
        public const string PRODUCT_REGISTRATION = "productRegistrationAlert";
        public const string PREDICTIVE = "predictiveAlert";
        public const string SYSTEM_MONITOR = "systemMonitorAlert";
    }
}
