using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using LORRILIA.Core;
using LORRILIA.Modules.Diagnostic.DataInterface;
using LORRILIA.Modules.Diagnostic.Entity;
using Microsoft.Win32;

namespace LORRILIA.Modules.Diagnostic.Data
{
    /// <summary>
    /// Battery data of the Idea family. The Energy Manager is found through App Paths\Energy Management.exe
    /// (64-bit registry view, or Wow6432Node for the 32-bit one); batteries are the Win32_Battery instances.
    /// The battery flags and the EM9 status bits come only from the Energy Manager's own API, which cannot be
    /// loaded here: those two members throw NotSupportedException (the callers treat it as not available).
    /// </summary>
    internal class BatteryIdeaData : IBatteryIdeaData
    {
        private const string APP_PATH_64 = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Energy Management.exe";
        private const string APP_PATH_32 = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\App Paths\Energy Management.exe";

        public BatteryInfomation LoadBatteryFromSoftwareDLL(string PathDLL)
        {
            throw new NotSupportedException("The Energy Manager API " + PathDLL + " cannot be loaded on this system");
        }

        public string Get64BitPath()
        {
            return ReadAppPath(APP_PATH_64, string.Empty);
        }

        public string Get32BitPath()
        {
            return ReadAppPath(APP_PATH_32, string.Empty);
        }

        public bool CheckDllPathExists(string dllPath)
        {
            return File.Exists(dllPath);
        }

        public string GetEnergyManagerPath(bool is64Bits)
        {
            return ReadAppPath(is64Bits ? APP_PATH_64 : APP_PATH_32, "Path");
        }

        public int CheckBatteryCountFromWMI()
        {
            return GetBatteryDataFromWmi().Count();
        }

        public long GetIdeaEM9BatteryStatus(bool is64Bits)
        {
            throw new NotSupportedException("The Energy Manager's battery status is not available on this system");
        }

        public IEnumerable<string> GetBatteryDataFromWmi()
        {
            return new ManagementObjectSearcher(@"root\CIMV2", "SELECT DeviceID FROM Win32_Battery").Get()
                .Cast<ManagementBaseObject>().Select(battery => Util.GetValue(battery["DeviceID"])).ToList();
        }

        private static string ReadAppPath(string keyPath, string valueName)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyPath))
            {
                return key == null ? string.Empty : Util.GetValue(key.GetValue(valueName));
            }
        }
    }
}
