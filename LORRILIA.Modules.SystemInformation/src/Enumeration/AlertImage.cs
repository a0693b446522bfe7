/*
 * Internal image keys, one per alert category, all camelCase ending in Alert, with member names
 * matching AlertCategoryType and ModuleType.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Enumeration
{
    static class AlertImage
    {
        public const String HARD_DRIVE = "hardDriveAlert";
        public const String MEMORY = "memoryAlert";
        public const String BACKUP = "backupAlert";
        public const String SOFTWARE_UPDATE = "softwareUpdateAlert";
        public const String BATTERY = "batteryAlert";
        public const String VIRUS_PROTECTION = "virusProtectionAlert";
        public const String WARRANTY = "warrantyAlert";
        public const String FIREWALL = "firewallAlert";
        /// <summary>
        /// Follows the Diagnostic naming of its category, not the hardwareCheckScreen screen id.
        /// </summary>
        public const String HARDWARE_SCAN = "diagAlert";
        public const String DEVICE_MANAGER = "deviceManagerAlert";
        public const String RECOVERY_MEDIA = "recoveryMediaAlert";
        public const String PRODUCT_REGISTRATION = "productRegistrationAlert";
        public const String PREDICTIVE = "predictiveAlert";
        public const String SYSTEM_MONITOR = "systemMonitorAlert";

    }

}
