/*
 * Reads motherboard and BIOS details through WMI into string dictionaries for display.
 * GetMotherboard builds one dictionary per Win32_BaseBoard instance and passes it to
 * GetInformationBIOS, which adds the BIOS keys to that same dictionary; this call has to come
 * after SerialNumber is set.
 */
using System;
using System.Collections.Generic;
using System.Management;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using System.Security.Cryptography;

using System.Globalization;
using LORRILIA.Modules.SystemInformation.Data;


namespace LORRILIA.Modules.SystemInformation.Business
{
    /// <summary>
    /// Classe para monitorar a placa mãe
    /// </summary>
    class Motherboard
    {
        #region Public Methods

        /// <summary>
        /// Metodo que retorna os atributos da placa mãe
        /// </summary>
        public static List<Dictionary<string, string>> GetMotherboard()
        {
            List<Dictionary<string, string>> collection = new List<Dictionary<string, string>>();
            string sql = "SELECT * FROM Win32_BaseBoard ";
            ManagementObjectSearcher q = new ManagementObjectSearcher(@"root\CIMV2", sql);
            ManagementObjectCollection info = q.Get();
            Dictionary<string, string> properties;

            foreach (ManagementObject mb in info)
            {
                properties = new Dictionary<string, string>();
                properties["Manufacturer"] = Core.Util.GetValue(mb["Manufacturer"]);
                // Product does not come from WMI; it is taken from InitialValuesMonitorBusiness
                // with a fresh DataFactory for each board.
                properties["Product"] = new InitialValuesMonitorBusiness(new DataFactory()).GetProduct();
                // Chipset and Southbridge are filled with whatever Core.Util.GetValue returns for
                // an empty string, so these keys are present in every dictionary.
                properties["Chipset"] = Core.Util.GetValue(string.Empty);
                properties["Southbridge"] = Core.Util.GetValue(string.Empty);
                properties["SerialNumber"] = Core.Util.GetValue(mb["SerialNumber"]);                

                GetInformationBIOS(properties);

                properties["DIV"] = "DIV";

                collection.Add(properties);
            }
            
            return collection;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Método que trae la información del BIOS
        /// Utilizando WMI
        /// </summary>
        /// <param name="properties">Lista donde se insertar los atributos del BIOS</param>
        private static void GetInformationBIOS(Dictionary<string, string> properties)
        {
            List<Dictionary<string, string>> collection = new List<Dictionary<string, string>>();
            string sql = "SELECT * FROM Win32_BIOS ";
            ManagementObjectSearcher q = new ManagementObjectSearcher(@"root\CIMV2", sql);
            ManagementObjectCollection info = q.Get();
            DateTime time;

            // When WMI returns several Win32_BIOS instances, each one overwrites the keys written
            // by the one before, so the last one wins.
            foreach (ManagementObject mb in info)
            {
                properties["Vendor"] = Core.Util.GetValue(mb["Manufacturer"]);

                //Parser Date
                //Defaul String Date Format yyyyMMdd000000.000000
                string releaseDate = Core.Util.GetValue(mb["ReleaseDate"]);
                // Only the first eight characters, the yyyyMMdd part of the WMI datetime, are
                // parsed with en-US culture and rewritten as MM-dd-yyyy; shorter or unparsable
                // values fall back to GetValue of an empty string.
                if (releaseDate.Length >= 8 && DateTime.TryParseExact(releaseDate.Substring(0, 8), "yyyyMMdd", new System.Globalization.CultureInfo("en-US"), DateTimeStyles.None, out time))
                {
                    properties["ReleaseDate"] = time.ToString("MM-dd-yyyy");
                }
                else
                {
                    properties["ReleaseDate"] = Core.Util.GetValue(string.Empty);
                }

                properties["BIOSVersion"] = Core.Util.GetValue(mb["SMBIOSBIOSVersion"]); 
                properties["ROMSize"] = Core.Util.GetValue(string.Empty);
                // Joins the major and minor SMBIOS numbers with a dot; for example, 2 and 7 give
                // 2.7.
                properties["SMVersion"] = Core.Util.GetValue(mb["SMBIOSMajorVersion"]) + "." + Core.Util.GetValue(mb["SMBIOSMinorVersion"]);

                // Relies on GetMotherboard having set SerialNumber already; a board serial of
                // INVALID is replaced by the BIOS serial.
                if (StringHelper.Equals(properties["SerialNumber"], "INVALID"))
                {
                    properties["SerialNumber"] = Core.Util.GetValue(mb["SerialNumber"]);
                }
            }
        }
        #endregion
    }
}
