using System;
using System.Globalization;
using System.Linq;
using System.Management;
using LORRILIA.Core;
using LORRILIA.Modules.Diagnostic.DataInterface;
using LORRILIA.Modules.Diagnostic.Enumeration;
using Microsoft.Win32;

namespace LORRILIA.Modules.Diagnostic.Data
{
    /// <summary>
    /// Battery data of the Think family. The maker's Power Manager (found through App Paths\PWMUI.EXE) gives these
    /// facts on Windows; here each comes from the WMI battery class that carries it (Win32_Battery and root\WMI
    /// BatteryStaticData, BatteryStatus, BatteryFullChargedCapacity, BatteryCycleCount; slot n is the n-th instance).
    /// Facts no WMI class carries answer "not available": empty bar code, no first-use date, no health
    /// (so the condition is not determined), no current, no PWM condition bits.
    /// </summary>
    internal class BatteryThinkData : IBatteryThinkData
    {
        private const string PWMUI_APP_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\PWMUI.EXE";

        private ManagementBaseObject battery, staticData, status, fullCharge, cycles;

        public int LoadBatteryInfo(uint slot)
        {
            battery = Instance(@"root\CIMV2", "Win32_Battery", slot);
            staticData = Instance(@"root\WMI", "BatteryStaticData", slot);
            status = Instance(@"root\WMI", "BatteryStatus", slot);
            fullCharge = Instance(@"root\WMI", "BatteryFullChargedCapacity", slot);
            cycles = Instance(@"root\WMI", "BatteryCycleCount", slot);
            return battery == null ? 5 : 0;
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
            return ToUInt(staticData, "DesignedCapacity");
        }

        public DateTime GetFirstUsedDate()
        {
            return DateTime.MinValue;
        }

        public uint GetFullChargeCapacity()
        {
            return ToUInt(fullCharge, "FullChargedCapacity");
        }

        public string GetHealth()
        {
            return string.Empty;
        }

        public DateTime GetManufactureDate()
        {
            // WMI datetime: yyyyMMddHHmmss.ffffff+UUU
            DateTime date;
            return DateTime.TryParseExact(Value(staticData, "ManufactureDate").PadRight(14).Substring(0, 14), "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) ? date : DateTime.MinValue;
        }

        public string GetName()
        {
            return Value(battery, "Name");
        }

        public string GetPwrMgrInstallPath()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(PWMUI_APP_PATH))
            {
                return key == null ? string.Empty : Util.GetValue(key.GetValue("Path"));
            }
        }

        public uint GetRemainingPercent()
        {
            return ToUInt(battery, "EstimatedChargeRemaining");
        }

        public bool IsEvritraBattery()
        {
            // Only the Power Manager flags a battery as not genuine.
            return true;
        }

        public BatteryChargeStatusEnum GetChargeStatus()
        {
            if (status == null)
            {
                return BatteryChargeStatusEnum.StatusError;
            }
            if (Convert.ToBoolean(status["Charging"]))
            {
                return BatteryChargeStatusEnum.Charging;
            }
            return Convert.ToBoolean(status["Discharging"]) ? BatteryChargeStatusEnum.Discharging : BatteryChargeStatusEnum.NoActivity;
        }

        public uint GetRemainingTime()
        {
            return ToUInt(battery, "EstimatedRunTime");
        }

        public uint GetRemainingCapacity()
        {
            return ToUInt(status, "RemainingCapacity");
        }

        public uint GetVoltage()
        {
            return ToUInt(status, "Voltage");
        }

        public long GetCurrent()
        {
            return 0;
        }

        public uint GetTemperature()
        {
            return 0;
        }

        public uint GetCycleCount()
        {
            return ToUInt(cycles, "CycleCount");
        }

        public string GetManufactureName()
        {
            return Value(staticData, "ManufactureName");
        }

        public uint GetSerialNumber()
        {
            uint serialNumber;
            return uint.TryParse(Value(staticData, "SerialNumber"), out serialNumber) ? serialNumber : 0;
        }

        public uint GetCondition()
        {
            return 0;
        }

        public long GetWattage()
        {
            // mW: positive while charging, negative while discharging.
            return (long)ToUInt(status, "ChargeRate") - ToUInt(status, "DischargeRate");
        }

        public int CheckBatteryCountFromWMI()
        {
            return new ManagementObjectSearcher(@"root\CIMV2", "SELECT DeviceID FROM Win32_Battery").Get().Count;
        }

        private static ManagementBaseObject Instance(string scope, string className, uint slot)
        {
            try
            {
                return new ManagementObjectSearcher(scope, "SELECT * FROM " + className).Get().Cast<ManagementBaseObject>().ElementAtOrDefault((int)slot - 1);
            }
            catch (ManagementException ex)
            {
                Logger.getInstance().info(className, "is not available:", ex.Message);
                return null;
            }
        }

        private static string Value(ManagementBaseObject instance, string property)
        {
            try
            {
                return instance == null ? string.Empty : Util.GetValue(instance[property]);
            }
            catch (ManagementException)
            {
                return string.Empty;
            }
        }

        private static uint ToUInt(ManagementBaseObject instance, string property)
        {
            uint value;
            return uint.TryParse(Value(instance, property), out value) ? value : 0;
        }
    }
}
