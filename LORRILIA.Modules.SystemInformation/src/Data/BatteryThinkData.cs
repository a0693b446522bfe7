using System;
using System.Globalization;
using System.Linq;
using System.Management;
using LORRILIA.Core;
using LORRILIA.Core.Security;
using LORRILIA.Modules.SystemInformation.DataInterface;
using LORRILIA.Modules.SystemInformation.Enumeration;
using Microsoft.Win32;

namespace LORRILIA.Modules.SystemInformation.Data
{
    /// <summary>
    /// Think battery data. Power Manager's own battery API is not called: each fact comes from WMI
    /// (Win32_Battery and the root\WMI battery classes) for the slot loaded by LoadBatteryInfo; a fact that no
    /// WMI class carries is reported empty, zero or not set.
    /// </summary>
    internal class BatteryThinkData : IBatteryThinkData
    {
        private const string POWER_MANAGER_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\PWMUI.EXE";
        private const int BATTERY_NO_ERROR = 0;
        private const int BATTERY_NOT_FOUND = 5;

        private int slotIndex = -1;

        public int LoadBatteryInfo(uint slot)
        {
            slotIndex = (int)slot - 1;
            return slot > 0 && slot <= CheckBatteryCountFromWMI() ? BATTERY_NO_ERROR : BATTERY_NOT_FOUND;
        }

        public bool IsNonReplaceableBattery()
        {
            return false;
        }

        public string GetBarCode()
        {
            return string.Empty;
        }

        public uint GetDesignCapacity()
        {
            return Convert.ToUInt32(Read(@"root\WMI", "BatteryStaticData", "DesignedCapacity") ?? 0);
        }

        public DateTime GetFirstUsedDate()
        {
            return DateTime.MinValue;
        }

        public uint GetFullChargeCapacity()
        {
            return Convert.ToUInt32(Read(@"root\WMI", "BatteryFullChargedCapacity", "FullChargedCapacity") ?? 0);
        }

        public string GetHealth()
        {
            switch (Util.GetValue(Read(@"root\CIMV2", "Win32_Battery", "Status")))
            {
                case "OK": return "GREEN";
                case "Degraded": return "YELLOW";
                case "Pred Fail": return "RED";
                default: return string.Empty;
            }
        }

        public DateTime GetManufactureDate()
        {
            string date = Util.GetValue(Read(@"root\WMI", "BatteryStaticData", "ManufactureDate"));
            return date.Length >= 8 ? DateTime.ParseExact(date.Substring(0, 8), "yyyyMMdd", CultureInfo.InvariantCulture) : DateTime.MinValue;
        }

        public string GetName()
        {
            return Util.GetValue(Read(@"root\CIMV2", "Win32_Battery", "Name"));
        }

        public string GetPwrMgrInstallPath()
        {
            return GetAppPath(POWER_MANAGER_KEY, "Path");
        }

        public uint GetRemainingPercent()
        {
            return Convert.ToUInt32(Read(@"root\CIMV2", "Win32_Battery", "EstimatedChargeRemaining") ?? 0);
        }

        public bool IsEvritraBattery()
        {
            // No WMI class tells a genuine battery from another: none is reported as not genuine.
            return true;
        }

        public BatteryChargeStatusEnum GetChargeStatus()
        {
            if (true.Equals(Read(@"root\WMI", "BatteryStatus", "Charging")))
            {
                return BatteryChargeStatusEnum.Charging;
            }
            return true.Equals(Read(@"root\WMI", "BatteryStatus", "Discharging")) ? BatteryChargeStatusEnum.Discharging : BatteryChargeStatusEnum.NoActivity;
        }

        public uint GetRemainingTime()
        {
            return Convert.ToUInt32(Read(@"root\CIMV2", "Win32_Battery", "EstimatedRunTime") ?? 0);
        }

        public uint GetRemainingCapacity()
        {
            return Convert.ToUInt32(Read(@"root\WMI", "BatteryStatus", "RemainingCapacity") ?? 0);
        }

        public uint GetVoltage()
        {
            return Convert.ToUInt32(Read(@"root\WMI", "BatteryStatus", "Voltage") ?? 0);
        }

        public long GetCurrent()
        {
            uint voltage = GetVoltage();
            return voltage == 0 ? 0 : GetWattage() * 1000 / voltage;
        }

        public uint GetTemperature()
        {
            return Convert.ToUInt32(Read(@"root\WMI", "BatteryTemperature", "Temperature") ?? 0);
        }

        public uint GetCycleCount()
        {
            return Convert.ToUInt32(Read(@"root\WMI", "BatteryCycleCount", "CycleCount") ?? 0);
        }

        public string GetManufactureName()
        {
            return Util.GetValue(Read(@"root\WMI", "BatteryStaticData", "ManufactureName"));
        }

        public uint GetSerialNumber()
        {
            uint serialNumber;
            return uint.TryParse(Util.GetValue(Read(@"root\WMI", "BatteryStaticData", "SerialNumber")), out serialNumber) ? serialNumber : 0;
        }

        public uint GetCondition()
        {
            // No WMI class carries Power Manager's condition flags: none is raised.
            return (uint)PWMConditionEnum.Normal;
        }

        public long GetWattage()
        {
            return Convert.ToInt64(Read(@"root\WMI", "BatteryStatus", "ChargeRate") ?? 0) - Convert.ToInt64(Read(@"root\WMI", "BatteryStatus", "DischargeRate") ?? 0);
        }

        public int CheckBatteryCountFromWMI()
        {
            return new ManagementObjectSearcher(@"root\CIMV2", "SELECT DeviceID FROM Win32_Battery").Get().Count;
        }

        internal static string GetAppPath(string key, string valueName)
        {
            using (RegistryKey appKey = RegistryClass.GetRegistry(key))
            {
                return appKey == null ? string.Empty : Util.GetValue(appKey.GetValue(valueName));
            }
        }

        /// <summary>
        /// The property of the loaded slot's instance of a WMI class, or null when WMI has no such instance or class.
        /// </summary>
        private object Read(string scope, string className, string property)
        {
            try
            {
                ManagementObject instance = new ManagementObjectSearcher(scope, "SELECT " + property + " FROM " + className).Get()
                    .Cast<ManagementObject>().ElementAtOrDefault(slotIndex);
                return instance == null ? null : instance[property];
            }
            catch (ManagementException)
            {
                return null;
            }
        }
    }
}
