using LORRILIA.Core.Alerts;
using System.Collections.Generic;

namespace LORRILIA.Modules.Support.Entity
{
    internal class InitialValuesInfo
    {
        public string SerialNumber { get; set; }
        public string SMBIOSBIOSVersion { get; set; }
        public string ChassisTypes { get; set; }
        public string MachineType { get; set; }
        public string MachineTypeExtension { get; set; }
        public string Manufacturer { get; set; }
        public string Product { get; set; }
        public string OS { get; set; }
        public string Platform { get; set; }
        public string SystemDirectory { get; set; }
        public string InstalledUICulture { get; set; }
        public string CurrentUICulture { get; set; }
        public double fontSize { get; set; }
        public string fontFamily { get; set; }
        public string ERRO { get; set; }
        public List<Alert> ListAlertsXML { get; set; }
        public List<CPUInfo> LstCPUS { get; set; }
        public string ProgramDataPath { get; set; }
        public SettingsInfo Settings { get; set; }
        public bool EULACheck { get; set; }
        public bool IsEnergyManagerInstalled { get; set; }
        public bool hasSIO { get; set; }
    }
}
