/*
 * Internal string keys naming each alert category; the fourteen member names match ModuleType and
 * AlertImage in the same order, so one member name links a screen, its alert key and its image.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Enumeration
{
    static class AlertCategoryType
    {
        /// <summary>
        /// Hard drive uses HDFreeSpace instead of the Performance suffix the other keys carry.
        /// </summary>
        public const String HARD_DRIVE = "HDFreeSpace";
        public const String MEMORY = "MemoryPerformance";
        public const String BACKUP = "BackupPerformance";
        public const String SOFTWARE_UPDATE = "SoftwareUpdatePerformance";
        public const String BATTERY = "BatteryPerformance";
        public const String VIRUS_PROTECTION = "VirusProtectionPerformance";
        public const String WARRANTY = "WarrantyPerformance";
        public const String FIREWALL = "FirewallPerformance";
        /// <summary>
        /// Hardware scan's key is DiagnosticPerformance, named after diagnostics rather than the
        /// scan.
        /// </summary>
        public const String HARDWARE_SCAN = "DiagnosticPerformance";
        /// <summary>
        /// Besides HARD_DRIVE, this is the only key without the Performance suffix; DeviceManager
        /// equals SettingsTagsEnum.DEVICE_MANAGER.
        /// </summary>
        public const String DEVICE_MANAGER = "DeviceManager";
        public const String RECOVERY_MEDIA = "RecoveryMediaPerformance";
        public const String PRODUCT_REGISTRATION = "ProductRegistrationPerformance";
        public const String PREDICTIVE = "PredictivePerformance";
        public const String SYSTEM_MONITOR = "SystemMonitorPerformance";
    }
}
