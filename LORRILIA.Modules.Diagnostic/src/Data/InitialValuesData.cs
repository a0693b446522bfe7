using System.Globalization;
using System.Linq;
using LORRILIA.Core;
using LORRILIA.Core.Windows;
using LORRILIA.Modules.Diagnostic.DataInterface;

namespace LORRILIA.Modules.Diagnostic.Data
{
    internal class InitialValuesData : IInitialValuesData
    {
        public string GetBIOSVersion()
        {
            return ReadWMI("Win32_BIOS", "SMBIOSBIOSVersion");
        }

        public string GetProductInfo()
        {
            return ReadWMI("Win32_ComputerSystemProduct", "Name");
        }

        public string GetInstalledUICulture()
        {
            return CultureInfo.InstalledUICulture.Name;
        }

        public string GetCurrentUICulture()
        {
            return CultureInfo.CurrentUICulture.Name;
        }

        private static string ReadWMI(string table, string property)
        {
            return new WMI(table).Query(new[] { property }).Select(row => Util.GetValue(row[property])).FirstOrDefault();
        }
    }
}
