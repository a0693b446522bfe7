using System.Globalization;
using System.Management;
using LORRILIA.Core;
using LORRILIA.Modules.SystemInformation.DataInterface;

namespace LORRILIA.Modules.SystemInformation.Data
{
    internal class InitialValuesData : IInitialValuesData
    {
        public string GetBIOSVersion()
        {
            return GetFirstValue("SELECT SMBIOSBIOSVersion FROM Win32_BIOS", "SMBIOSBIOSVersion");
        }

        public string GetProductInfo()
        {
            return GetFirstValue("SELECT Name FROM Win32_ComputerSystemProduct", "Name");
        }

        public string GetInstalledUICulture()
        {
            return CultureInfo.InstalledUICulture.Name;
        }

        public string GetCurrentUICulture()
        {
            return CultureInfo.CurrentUICulture.Name;
        }

        private string GetFirstValue(string query, string property)
        {
            foreach (ManagementObject queryObj in new ManagementObjectSearcher(@"root\CIMV2", query).Get())
            {
                return Util.GetValue(queryObj[property]);
            }
            return string.Empty;
        }
    }
}
