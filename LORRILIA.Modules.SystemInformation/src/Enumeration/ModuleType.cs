/*
 * Internal screen ids with the same fourteen members and values as the public ModuleType, in the
 * same order as AlertCategoryType and AlertImage, so one member name picks the matching screen,
 * alert key and image.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Enumeration
{
    static class ModuleType
    {
        public const String HARD_DRIVE = "hardDriveScreen";
        public const String MEMORY = "memoryScreen";
        public const String BACKUP = "backupScreen";
        public const String SOFTWARE_UPDATE = "latestUpdatesScreen";
        public const String BATTERY = "batteryScreen";
        public const String VIRUS_PROTECTION = "virusScreen";
        public const String WARRANTY = "warrantyScreen";
        public const String FIREWALL = "firewallScreen";
        /// <summary>
        /// The screen id says hardwareCheck, while the alert keys for the same member use
        /// Diagnostic and diag.
        /// </summary>
        public const String HARDWARE_SCAN = "hardwareCheckScreen";
        public const String DEVICE_MANAGER = "deviceManagerScreen";
        public const String RECOVERY_MEDIA = "recoveryMediaScreen";
        public const String PRODUCT_REGISTRATION = "productRegistrationScreen";
        public const String PREDICTIVE = "predictiveScreen";
        public const String SYSTEM_MONITOR = "systemMonitorScreen";
    }
}
