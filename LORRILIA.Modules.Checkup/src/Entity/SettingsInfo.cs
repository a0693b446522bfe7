/*
 * Holds settings values in memory as plain auto-properties. They cover a tray-icon visibility
 * flag, log file names, warranty and registration data, update and hardware-check schedule fields,
 * per-area alert switches, predictive-monitoring options and battery data. There is no
 * constructor, so every string starts null and every Boolean starts false.
 */
using System;
using LORRILIA.Core.Alerts;

namespace LORRILIA.Modules.Checkup.Entity
{
    class SettingsInfo
    {
        #region Public Properties

        public Boolean lorriliaNotifyVisible
        {
            get;
            set;
        }

        /// <summary>
        /// A version string, stored without being parsed.
        /// </summary>
        public String SettingsFileVersion
        {
            get;
            set;
        }

        public String WarrantyWED
        {
            get;
            set;
        }

        public String WarrantyWEDLastServerAcessDate
        {
            get;
            set;
        }

        public String WarrantySDFDesc
        {
            get;
            set;
        }

        public String LogFileName
        {
            get;
            set;
        }

        public String ErrorLogFileName
        {
            get;
            set;
        }

        public String HardwareCheckLastScan
        {
            get;
            set;
        }
        public String LaunchHardwareCheck
        {
            get;
            set;
        }

        public String AntivirusIdeaExe
        {
            get;
            set;
        }

        public String EvritraUpdateExe
        {
            get;
            set;
        }

        public Boolean UpdatePreferences
        {
            get;
            set;
        }

        /// <summary>
        /// Even the enabled state of the update schedule is a string, unlike the Boolean
        /// UpdatePreferences above, so callers compare text rather than test a bool.
        /// </summary>
        public String UpdateScheduleEnabled
        {
            get;
            set;
        }

        public String UpdateSchedule
        {
            get;
            set;
        }

        public String UpdateScheduleFrequency
        {
            get;
            set;
        }

        public String UpdateScheduleNextRun
        {
            get;
            set;
        }

        /// <summary>
        /// The index fields are also strings. Any use as numbers requires the caller to parse them.
        /// </summary>
        public String UpdateScheduleFrequencyIndex
        {
            get;
            set;
        }

        public String UpdateScheduleTimeIndex
        {
            get;
            set;
        }

        public String UpdateScheduleDayIndex
        {
            get;
            set;
        }

        public String UpdateScheduleDayOfWeekIndex
        {
            get;
            set;
        }

        /// <summary>
        /// The hardware-check schedule repeats the update schedule's set of fields: enabled,
        /// schedule, frequency, next run and four index strings.
        /// </summary>
        public String HardwareCheckScheduleEnabled
        {
            get;
            set;
        }

        public String HardwareCheckSchedule
        {
            get;
            set;
        }

        public String HardwareCheckScheduleFrequency
        {
            get;
            set;
        }

        public String HardwareCheckScheduleNextRun
        {
            get;
            set;
        }

        public String HardwareCheckLastResult
        {
            get;
            set;
        }

        public String HardwareCheckScheduleFrequencyIndex
        {
            get;
            set;
        }

        public String HardwareCheckScheduleTimeIndex
        {
            get;
            set;
        }

        public String HardwareCheckScheduleDayIndex
        {
            get;
            set;
        }

        public String HardwareCheckScheduleDayOfWeekIndex
        {
            get;
            set;
        }

        /// <summary>
        /// The registration date is a string, while the already-registered state below is a
        /// Boolean.
        /// </summary>
        public String ProductRegistrationDate
        {
            get;
            set;
        }

        public Boolean ProductRegistrationAlreadyRegistered
        {
            get;
            set;
        }

        public Boolean RecoveryMediaOther { get; set; }

        public Boolean BackupOther { get; set; }

        /// <summary>
        /// These per-area alert switches are all Boolean and start false until they are assigned.
        /// </summary>
        public Boolean AlertMemoryPerformance { get; set; }

        public Boolean AlertHDFreeSpace { get; set; }

        public Boolean AlertBatteryPerformance { get; set; }

        public Boolean AlertDiagnosticPerformance { get; set; }

        public Boolean AlertSoftwareUpdatePerformance_WU { get; set; }

        public Boolean AlertSoftwareUpdatePerformance_TVSU { get; set; }

        public Boolean AlertBackupPerformance { get; set; }

        public Boolean AlertDeviceManager { get; set; }

        public Boolean AlertWarrantyPerformance { get; set; }

        public Boolean AlertVirusProtectionPerformance { get; set; }

        public Boolean AlertFirewallPerformance { get; set; }

        public Boolean AlertRecoveryMediaPerformance { get; set; }

        public Boolean AlertProductRegistrationPerformance { get; set; }
 
        public Boolean AlertPredictivePerformance { get; set; }

        public Boolean AlertSystemMonitorPerformance { get; set; }

        /// <summary>
        /// Predictive monitoring has two Boolean switches and a request date kept as a string.
        /// </summary>
        public Boolean PredictiveMonitoring { get; set; }

        public Boolean ShowPredictiveScreen { get; set; }

        public String PredictiveRequestDate { get; set; }

        public String BatteryWarrantyDate { get; set; }

        public String BatteryBarCode { get; set; }

        public String DefaultStatusPath { get; set; }
        #endregion
    }
}
