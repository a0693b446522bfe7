/*
 * Collects the string keys under which each setting is named, so code refers to a setting through
 * a constant instead of repeating its text. Ordinary string comparison is exact and
 * case-sensitive, so renaming a member changes nothing at run time, while changing a value stops
 * it matching text written under the old value. The internal SettingsTagsEnum in the Enumeration
 * namespace repeats every member with the same value, and the two stay interchangeable only while
 * both are edited together.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Entity.Attribute
{
    public static class SettingsTagsEnum
    {
        public const String SETTINGS_FILE_VERSION = "SettingsFileVersion";
        public const String WARRANTY_SDF_DESC = "WarrantySDFDesc";
        public const String WARRANTY_WED = "WarrantyWED";
        public const String WARRANTY_WED_LAST_SERVER_ACESS_DATE = "WarrantyWEDLastServerAcessDate";
        public const String SUPPORTED_BIT = "SupportedBit";
        public const String LOG_FILE_NAME = "LogFileName";
        public const String ERROR_LOG_FILE_NAME = "ErrorLogFileName";
        public const String HARDWARE_CHECK_LAST_SCAN = "HardwareCheckLastScan";
        public const String LAUNCH_HARDWARE_CHECK = "LaunchHardwareCheck";
        public const String ANTIVIRUS_IDEA_EXE = "AntivirusIdeaExe";
        public const String EVRITRA_UPDATE_EXE = "EvritraUpdateExe";
        public const String PRODUCT_REGISTRATION_DATE = "ProductRegistrationDate";
        public const String EVRITRA_MORE_HELPS = "EvritraMoreHelps";
        public const String EXTEND_WARRANTYIDEA = "ExtendWarrantyIdea";
        public const String EXTEND_WARRANTYTHINK = "ExtendWarrantyThink";
        /// <summary>
        /// From here through PRODUCT_REGISTRATION the keys name per-feature switches; several share
        /// the Monitor prefix, and the rest use the bare feature name.
        /// </summary>
        public const String MONITOR_SOFTWAREUPDATE = "MonitorSoftwareUpdate";
        public const String MONITOR_BACKUP = "MonitorBackup";
        public const String VIRUS = "Virus";
        public const String INTERNET = "Internet";
        public const String MONITOR_BATTERY = "MonitorBattery";
        public const String FINGERPRINT = "Fingerprint";
        public const String FIREWALL = "Firewall";
        public const String ALERT_CLEANER= "AlertCleaner";
        public const String MONITOR_WARRANTY = "MonitorWarranty";
        public const String MONITOR_MEMORY = "MonitorMemory";
        public const String MONITOR_HDFREESPACE = "MonitorHDFreeSpace";
        public const String MONITOR_DIAG = "MonitorDiag";
        public const String SOFTWARE_CHANGES = "SoftwareChanges";
        public const String FILE_AND_PRINTER = "FileAndPrinter";
        public const String DEVICE_MANAGER = "DeviceManager";
        public const String MONITOR_RECOVERY_MEDIA = "MonitorRecoveryMedia";
        public const String PRODUCT_REGISTRATION = "ProductRegistration";
        /// <summary>
        /// These three values start with a lower-case letter, unlike the keys around them, so they
        /// cannot be produced by re-casing member names.
        /// </summary>
        public const String SERIAL_NUMBER = "serialNumber";
        public const String PRODUCT = "product";
        public const String BARCODE = "barCode";
        /// <summary>
        /// The software-update schedule uses eight keys: enabled, schedule, frequency, next run,
        /// then indexes for frequency, time, day and day of week.
        /// </summary>
        public const String UPDATE_SCHEDULE_ENABLED = "UpdateScheduleEnabled";
        public const String UPDATE_SCHEDULE = "UpdateSchedule";
        public const String UPDATE_SCHEDULE_FREQUENCY = "UpdateScheduleFrequency";
        public const String UPDATE_SCHEDULE_NEXT_RUN = "UpdateScheduleNextRun";
        public const String UPDATE_SCHEDULE_FREQUENCY_INDEX = "UpdateScheduleFrequencyIndex";
        /// <summary>
        /// The member drops an underscore between SCHEDULE and TIME, but its value keeps the
        /// UpdateScheduleTimeIndex pattern.
        /// </summary>
        public const String UPDATE_SCHEDULETIME_INDEX = "UpdateScheduleTimeIndex";
        public const String UPDATE_SCHEDULE_DAY_INDEX = "UpdateScheduleDayIndex";
        public const String UPDATE_SCHEDULE_DAY_OF_WEEK_INDEX = "UpdateScheduleDayOfWeekIndex";
        /// <summary>
        /// The hardware-check schedule follows the same eight-key layout under a HardwareCheck
        /// prefix, with a last-result key inserted after next run.
        /// </summary>
        public const String HARDWARE_CHECK_SCHEDULE_ENABLED = "HardwareCheckScheduleEnabled";
        public const String HARDWARE_CHECK_SCHEDULE = "HardwareCheckSchedule";
        public const String HARDWARE_CHECK_SCHEDULE_FREQUENCY = "HardwareCheckScheduleFrequency";
        public const String HARDWARE_CHECK_SCHEDULE_NEXT_RUN = "HardwareCheckScheduleNextRun";
        /// <summary>
        /// Its value is HardwareCheckLastResult, without Scan, and differs from
        /// HardwareCheckLastScan above, so the two keys never collide.
        /// </summary>
        public const String HARDWARE_CHECK_LAST_SCAN_RESULT = "HardwareCheckLastResult";
        public const String HARDWARE_CHECK_SCHEDULE_FREQUENCY_INDEX = "HardwareCheckScheduleFrequencyIndex";
        public const String HARDWARE_CHECK_SCHEDULE_TIME_INDEX = "HardwareCheckScheduleTimeIndex";
        public const String HARDWARE_CHECK_SCHEDULE_DAY_INDEX = "HardwareCheckScheduleDayIndex";
        public const String HARDWARE_CHECK_SCHEDULE_DAY_OF_WEEK_INDEX = "HardwareCheckScheduleDayOfWeekIndex";
        /// <summary>
        /// Window size is kept as two pairs: current width and height, then default width and
        /// height.
        /// </summary>
        public const String APPLICATION_WIDTH = "ApplicationWidth";
        public const String APPLICATION_HEIGHT = "ApplicationHeight";
        public const String DEFAULT_APPLICATION_WIDTH = "DefaultApplicationWidth";
        public const String DEFAULT_APPLICATION_HEIGHT = "DefaultApplicationHeight";
        public const String DEBUG_MODE = "DebugMode";
        public const String BATTERY_WARRANTY_DATE = "BatteryWarrantyDate";
        public const String BATTERY_BARCODE = "BatteryBarCode";
        public const String VALID_BARCODE = "ValidBarCode";
        public const String HAS_PART_INFO = "HasPartInfo";
        public const String ACCESSIBILITY_ENABLED = "AccessibilityEnabled";
        public const String PREDICTIVE_REQUEST_DATE = "PredictiveRequestDate";
        public const String SHOW_PREDICTIVE_SCREEN = "ShowPredictiveScreen";

    }
}
