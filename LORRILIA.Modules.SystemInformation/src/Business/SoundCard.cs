/*
 * Queries WMI Win32_SoundDevice in root\CIMV2 and returns one string dictionary per device. Each
 * holds the caption, device id, manufacturer, a driver version text looked up by device id, and a
 * constant DIV entry. GetDriverInformation reads only the first record that
 * Util.GetDriverInformationById returns, and gives an empty string when that lookup yields null or
 * no records.
 */
using System;
using System.Collections.Generic;
using System.Management;
using LORRILIA.Core;
using System.Globalization;

namespace LORRILIA.Modules.SystemInformation.Business
{
    class SoundCard
    {
        public static List<Dictionary<string, string>> GetSoundCard()
        {
            List<Dictionary<string, string>> objectList = new List<Dictionary<string, string>>();
            string query = "SELECT * FROM Win32_SoundDevice ";
            ManagementObjectSearcher moSearch = new ManagementObjectSearcher("root\\CIMV2", query);
            ManagementObjectCollection instances = moSearch.Get();
            Dictionary<string, string> dict;

            foreach (ManagementObject item in instances)
            {

                dict = new Dictionary<string, string>();
 
                dict["Name"] = Util.GetValue(item["Caption"]);
                dict["DeviceID"] = Util.GetValue(item["DeviceID"]);
                dict["DriverProvider"] = Util.GetValue(item["Manufacturer"]);
                dict["DriverVersion"] = SoundCard.GetDriverInformation(Util.GetValue(item["DeviceId"]));
                dict["DIV"] = "DIV";
                
                objectList.Add(dict);
            }

            return objectList;
        }

        private static string GetDriverInformation(string deviceId)
        {
            string driverVersion;
            List<Dictionary<string, string>> objectList = new List<Dictionary<string, string>>();
            ManagementObjectCollection instances = Util.GetDriverInformationById(deviceId);

            if (instances != null)
            {
                foreach (ManagementObject item in instances)
                {
                    string driverDate = Util.GetValue(item["DriverDate"]);
                    DateTime dtr;
                    // Only the first eight characters are parsed as yyyyMMdd; shorter or
                    // unparsable dates give the bare driver version.
                    if (driverDate.Length < 8 || !DateTime.TryParseExact(driverDate.Substring(0, 8), "yyyyMMdd", new CultureInfo("en-US"), DateTimeStyles.None, out dtr))
                    {
                        return Util.GetValue(item["DriverVersion"]);
                    }

                    driverVersion = Util.GetValue(item["DriverVersion"]) + " " + dtr.ToString("MM-dd-yyyy");
                    return driverVersion;
                }
            }

            return string.Empty;
        }

    }
}
