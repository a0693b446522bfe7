using System.Collections.Generic;
using System.Globalization;
using LORRILIA.Core;
using LORRILIA.Core.Windows;
using LORRILIA.Modules.Support.DataInterface;

namespace LORRILIA.Modules.Support.Data
{
    /// <summary>
    /// BIOS version and product from WMI (Win32_BIOS, Win32_ComputerSystemProduct); the UI cultures.
    /// </summary>
    internal class InitialValuesData : IInitialValuesData
    {
        public string GetBIOSVersion()
        {
            return ReadFirst("Win32_BIOS", "SMBIOSBIOSVersion");
        }

        public string GetProductInfo()
        {
            return ReadFirst("Win32_ComputerSystemProduct", "Name");
        }

        public string GetInstalledUICulture()
        {
            return CultureInfo.InstalledUICulture.Name;
        }

        public string GetCurrentUICulture()
        {
            return CultureInfo.CurrentUICulture.Name;
        }

        private static string ReadFirst(string wmiClass, string property)
        {
            List<Dictionary<string, object>> rows = new WMI(wmiClass).Query(new[] { property });
            return rows.Count > 0 ? Util.GetValue(rows[0][property]) : string.Empty;
        }
    }
}
