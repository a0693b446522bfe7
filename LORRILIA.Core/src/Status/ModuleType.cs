/*
 * Collects string identifiers for fourteen status modules, each value ending in "Screen". Because
 * they are const, the values are copied into calling code at compile time, so changing one means
 * rebuilding every caller that uses it.
 */
namespace LORRILIA.Core.Status
{
    internal class ModuleType
    {
        public const string HARD_DRIVE = "hardDriveScreen";
        public const string MEMORY = "memoryScreen";
        public const string BACKUP = "backupScreen";
        public const string SOFTWARE_UPDATE = "latestUpdatesScreen";
        public const string BATTERY = "batteryScreen";
        public const string VIRUS_PROTECTION = "virusScreen";
        public const string WARRANTY = "warrantyScreen";
        public const string FIREWALL = "firewallScreen";
        public const string HARDWARE_SCAN = "hardwareCheckScreen";
        public const string DEVICE_MANAGER = "deviceManagerScreen";
        public const string RECOVERY_MEDIA = "recoveryMediaScreen";
        public const string PRODUCT_REGISTRATION = "productRegistrationScreen";
        public const string PREDICTIVE = "predictiveScreen";
        public const string SYSTEM_MONITOR = "systemMonitorScreen";
    }
}
