namespace LORRILIA.Modules.Diagnostic.Entity
{
    /// <summary>
    /// Flat property bag with no logic or defaults. Strings start null and bools false, so an
    /// unread setting looks the same as a disabled one. Schedule enable flags, dates and combobox
    /// indexes are strings, while UpdatePreferences is a bool. Parse the strings before comparing
    /// them or using them as indexes, because null or empty text will not parse.
    /// </summary>
    class SettingsInfo
    {
        /// <summary>
        /// Sits outside the regions below. Like every bool here, it reads false when never set.
        /// </summary>
        public bool lorriliaNotifyVisible { get; set; }

        #region General Settings

        /// <summary>
        /// Shows the Virtual SettingsFile version that is being used.
        /// </summary>
        public string SettingsFileVersion { get; set; }

        /// <summary>
        /// Shows the WED Warranty date read from the machine
        /// </summary>
        public string WarrantyWED { get; set; }

        /// <summary>
        /// Shows the last warranty server request
        /// </summary>
        public string WarrantyWEDLastServerAcessDate { get; set; }

        /// <summary>
        /// Shows the SDF Warranty Details Description read from the machine
        /// </summary>
        public string WarrantySDFDesc { get; set; }

        /// <summary>
        /// Shows the LORRILIA log file name
        /// </summary>
        public string LogFileName { get; set; }

        /// <summary>
        /// Shows the LORRILIA Error log file name
        /// </summary>
        public string ErrorLogFileName { get; set; }

        /// <summary>
        /// Shows the last Hardware check scan read from the harware inventory
        /// </summary>
        public string HardwareCheckLastScan { get; set; }

        /// <summary>
        /// Refer if a Hardware checks launch should happen
        /// </summary>
        public string LaunchHardwareCheck { get; set; }

        /// <summary>
        /// AntivirusIdeaExe and EvritraUpdateExe have no default and stay null until assigned.
        /// </summary>
        public string AntivirusIdeaExe { get; set; }
        public string EvritraUpdateExe { get; set; }

        /// <summary>
        /// Refers if the user configured any update preference
        /// </summary>
        public bool UpdatePreferences { get; set; }

        /// <summary>
        /// Refers if update is scheduled or not
        /// </summary>
        public string UpdateScheduleEnabled { get; set; }

        /// <summary>
        /// Shows the Update schedule
        /// </summary>
        public string UpdateSchedule { get; set; }

        /// <summary>
        /// Shows the Update schedule frequency
        /// </summary>
        public string UpdateScheduleFrequency { get; set; }

        /// <summary>
        /// Shows the next Update run scheduled
        /// </summary>
        public string UpdateScheduleNextRun { get; set; }

        /// <summary>
        /// Shows the schedule frequency index in combobox
        /// </summary>
        public string UpdateScheduleFrequencyIndex { get; set; }

        /// <summary>
        /// Shows the Update schedule time in combobox
        /// </summary>
        public string UpdateScheduleTimeIndex { get; set; }

        /// <summary>
        /// Shows the Update schedule day in combobox
        /// </summary>
        public string UpdateScheduleDayIndex { get; set; }

        /// <summary>
        /// Shows the Update schedule day of week in combobox
        /// </summary>
        public string UpdateScheduleDayOfWeekIndex { get; set; }

        /// <summary>
        /// Refers if Hardware chekcs are scheduled or not
        /// </summary>
        public string HardwareCheckScheduleEnabled { get; set; }

        /// <summary>
        /// Shows the Hardware check schedule
        /// </summary>
        public string HardwareCheckSchedule { get; set; }

        /// <summary>
        /// Shows the Hardware check schedule frequency
        /// </summary>
        public string HardwareCheckScheduleFrequency { get; set; }

        /// <summary>
        /// Shows the next Hardware check run scheduled
        /// </summary>
        public string HardwareCheckScheduleNextRun { get; set; }

        /// <summary>
        /// Shows the last Hardware check result read from the harware inventory
        /// </summary>
        public string HardwareCheckLastResult { get; set; }

        /// <summary>
        /// Shows the Hardware schedule frequency index in combobox
        /// </summary>
        public string HardwareCheckScheduleFrequencyIndex { get; set; }

        /// <summary>
        /// Shows the Hardware schedule time in combobox
        /// </summary>
        public string HardwareCheckScheduleTimeIndex { get; set; }

        /// <summary>
        /// Shows the Hardware schedule day in combobox
        /// </summary>
        public string HardwareCheckScheduleDayIndex { get; set; }

        /// <summary>
        /// Shows the Hardware schedule day of week in combobox
        /// </summary>
        public string HardwareCheckScheduleDayOfWeekIndex { get; set; }

        /// <summary>
        /// Registered date for product registration
        /// </summary>
        public string ProductRegistrationDate { get; set; }

        /// <summary>
        /// Flag to check if the user already did the registration process
        /// </summary>
        public bool ProductRegistrationAlreadyRegistered { get; set; }

        #endregion

        #region Alert settings

        /// <summary>
        /// Refers the program behavior preference
        /// </summary>
        public bool RecoveryMediaOther { get; set; }

        /// <summary>
        /// Refers the program behavior preference
        /// </summary>
        public bool BackupOther { get; set; }

        /// <summary>
        /// Alert memory settings
        /// </summary>
        public bool AlertMemoryPerformance { get; set; }

        /// <summary>
        /// Alert Harddisk settings
        /// </summary>
        public bool AlertHDFreeSpace { get; set; }

        /// <summary>
        /// Alert Battery settings
        /// </summary>
        public bool AlertBatteryPerformance { get; set; }

        /// <summary>
        /// Alert Diagnostic settings
        /// </summary>
        public bool AlertDiagnosticPerformance { get; set; }

        /// <summary>
        /// Alert Windows Update settings
        /// </summary>
        public bool AlertSoftwareUpdatePerformance_WU { get; set; }

        /// <summary>
        /// Alert ThinkVantage System Update settings
        /// </summary>
        public bool AlertSoftwareUpdatePerformance_TVSU { get; set; }

        /// <summary>
        /// Alert Backup settings
        /// </summary>
        public bool AlertBackupPerformance { get; set; }

        /// <summary>
        /// Alert Device Manager settings
        /// </summary>
        public bool AlertDeviceManager { get; set; }

        /// <summary>
        /// Alert warranty settings
        /// </summary>
        public bool AlertWarrantyPerformance { get; set; }

        /// <summary>
        /// Alert Virus Protection settings
        /// </summary>
        public bool AlertVirusProtectionPerformance { get; set; }

        /// <summary>
        /// Alert Firewall settings
        /// </summary>
        public bool AlertFirewallPerformance { get; set; }

        /// <summary>
        /// Alert Recovery Media settings
        /// </summary>
        public bool AlertRecoveryMediaPerformance { get; set; }

        /// <summary>
        /// Alert Product Registration settings
        /// </summary>
        public bool AlertProductRegistrationPerformance { get; set; }

        /// <summary>
        /// Alert Predictive settings
        /// </summary>
        public bool AlertPredictivePerformance { get; set; }

        /// <summary>
        /// Alert for System monitor module
        /// </summary>
        public bool AlertSystemMonitorPerformance { get; set; }

        /// <summary>
        /// Refers the Predictive Monitoring preference
        /// </summary>
        public bool PredictiveMonitoring { get; set; }

        #endregion

        #region Predictive Settings
        /// <summary>
        /// Refers to the Predictive Screen re-display preference
        /// </summary>
        public bool ShowPredictiveScreen { get; set; }

        /// <summary>
        /// Shows the predictive last request date
        /// </summary>
        public string PredictiveRequestDate { get; set; }
        #endregion

        #region Battery Settings
        /// <summary>
        /// Shows the battery warranty date
        /// </summary>
        public string BatteryWarrantyDate { get; set; }

        /// <summary>
        /// Show the hexadecimal bar code from battery
        /// </summary>
        public string BatteryBarCode { get; set; }
        #endregion

        /// <summary>
        /// Outside every region and null until assigned.
        /// </summary>
        public string DefaultStatusPath { get; set; }
    }
}
