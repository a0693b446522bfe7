using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using LORRILIA.Core;
using LORRILIA.Modules.SystemInformation.DataInterface;
using LORRILIA.Modules.SystemInformation.Entity;

namespace LORRILIA.Modules.SystemInformation.Data
{
    /// <summary>
    /// Idea battery data: the Energy Manager / Energy Management install paths from the registry, the batteries
    /// from WMI (Win32_Battery). The status bits that only Energy Manager's DLLs give are not available here.
    /// </summary>
    internal class BatteryIdeaData : IBatteryIdeaData
    {
        private const string APP_PATHS_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\";
        private const string APP_PATHS_KEY_WOW6432NODE = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\App Paths\";
        private const string ENERGY_MANAGEMENT_EXE = "Energy Management.exe";
        private const string ENERGY_MANAGER_EXE = "EnergyManager.exe";

        public BatteryInfomation LoadBatteryFromSoftwareDLL(string PathDLL)
        {
            throw new NotSupportedException("The battery information of " + PathDLL + " is given by Energy Management only");
        }

        public string Get64BitPath()
        {
            return GetAppPath(ENERGY_MANAGEMENT_EXE, true);
        }

        public string Get32BitPath()
        {
            return GetAppPath(ENERGY_MANAGEMENT_EXE, false);
        }

        public bool CheckDllPathExists(string dllPath)
        {
            return File.Exists(dllPath);
        }

        public string GetEnergyManagerPath(bool is64Bits)
        {
            return GetAppPath(ENERGY_MANAGER_EXE, is64Bits);
        }

        public int CheckBatteryCountFromWMI()
        {
            return new BatteryThinkData().CheckBatteryCountFromWMI();
        }

        public long GetIdeaEM9BatteryStatus(bool is64Bits)
        {
            throw new NotSupportedException("The battery status bits are given by Energy Manager only");
        }

        public IEnumerable<string> GetBatteryDataFromWmi()
        {
            foreach (ManagementObject battery in new ManagementObjectSearcher(@"root\CIMV2", "SELECT DeviceID FROM Win32_Battery").Get())
            {
                yield return Util.GetValue(battery["DeviceID"]);
            }
        }

        /// <summary>
        /// The program's full path from App Paths; on a 64-bit system the (32-bit) program is registered under Wow6432Node.
        /// </summary>
        private string GetAppPath(string exe, bool is64Bits)
        {
            return BatteryThinkData.GetAppPath((is64Bits ? APP_PATHS_KEY_WOW6432NODE : APP_PATHS_KEY) + exe, string.Empty);
        }
    }
}
