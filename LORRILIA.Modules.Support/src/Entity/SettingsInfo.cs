namespace LORRILIA.Modules.Support.Entity
{
    internal class SettingsInfo
    {
        public bool lorriliaNotifyVisible { get; set; }
        public string SettingsFileVersion { get; set; }
        public string WarrantyWED { get; set; }
        public string WarrantyWEDLastServerAcessDate { get; set; }
        public string WarrantySDFDesc { get; set; }
        public string LogFileName { get; set; }
        public string ErrorLogFileName { get; set; }
        public string HardwareCheckLastScan { get; set; }
        public string LaunchHardwareCheck { get; set; }
        public string AntivirusIdeaExe { get; set; }
        public string EvritraUpdateExe { get; set; }
        public bool UpdatePreferences { get; set; }
        public string UpdateScheduleEnabled { get; set; }
        public string UpdateSchedule { get; set; }
        public string UpdateScheduleFrequency { get; set; }
        public string UpdateScheduleNextRun { get; set; }
        public string UpdateScheduleFrequencyIndex { get; set; }
        public string UpdateScheduleTimeIndex { get; set; }
        public string UpdateScheduleDayIndex { get; set; }
        public string UpdateScheduleDayOfWeekIndex { get; set; }
        public string HardwareCheckScheduleEnabled { get; set; }
        public string HardwareCheckSchedule { get; set; }
        public string HardwareCheckScheduleFrequency { get; set; }
        public string HardwareCheckScheduleNextRun { get; set; }
        public string HardwareCheckLastResult { get; set; }
        public string HardwareCheckScheduleFrequencyIndex { get; set; }
        public string HardwareCheckScheduleTimeIndex { get; set; }
        public string HardwareCheckScheduleDayIndex { get; set; }
        public string HardwareCheckScheduleDayOfWeekIndex { get; set; }
        public string ProductRegistrationDate { get; set; }
        public bool ProductRegistrationAlreadyRegistered { get; set; }
        public bool RecoveryMediaOther { get; set; }
        public bool BackupOther { get; set; }
        public bool AlertMemoryPerformance { get; set; }
        public bool AlertHDFreeSpace { get; set; }
        public bool AlertBatteryPerformance { get; set; }
        public bool AlertDiagnosticPerformance { get; set; }
        public bool AlertSoftwareUpdatePerformance_WU { get; set; }
        public bool AlertSoftwareUpdatePerformance_TVSU { get; set; }
        public bool AlertBackupPerformance { get; set; }
        public bool AlertDeviceManager { get; set; }
        public bool AlertWarrantyPerformance { get; set; }
        public bool AlertVirusProtectionPerformance { get; set; }
        public bool AlertFirewallPerformance { get; set; }
        public bool AlertRecoveryMediaPerformance { get; set; }
        public bool AlertProductRegistrationPerformance { get; set; }
        public bool AlertPredictivePerformance { get; set; }
        public bool AlertSystemMonitorPerformance { get; set; }
        public bool PredictiveMonitoring { get; set; }
        public bool ShowPredictiveScreen { get; set; }
        public string PredictiveRequestDate { get; set; }
        public string BatteryWarrantyDate { get; set; }
        public string BatteryBarCode { get; set; }
        public string DefaultStatusPath { get; set; }
    }
}
