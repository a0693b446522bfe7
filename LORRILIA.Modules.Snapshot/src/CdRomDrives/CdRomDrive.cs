using System;
using System.Collections.Generic;
using System.Management;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Snapshot.Driver;

namespace LORRILIA.Modules.Snapshot.CdRomDrives
{
    public class CdRomDrive
    {
        public static List<Dictionary<string, string>> GetDiskDrive()
        {
            List<Dictionary<string, string>> list = new List<Dictionary<string, string>>() ;
            
            const string query = "SELECT * FROM Win32_CDROMDrive";
            ManagementObjectSearcher searcher =
                new ManagementObjectSearcher(@"root\CIMV2", query);

            ManagementObjectCollection resultCollection = searcher.Get();
            foreach (ManagementObject item in resultCollection)
            {
              
                Dictionary<String, String> tempDictionary = new Dictionary<String, String>();
           
                tempDictionary["Identification"] = StringHelper.GetValue(item["Caption"]);
                tempDictionary["ModelNumber"] = StringHelper.GetValue(item["Name"]);
                tempDictionary["DriveSerialNumber"] = StringHelper.GetValue(item["SerialNumber"]);
                tempDictionary["FirmwareRevision"] = StringHelper.GetValue(item["MfrAssignedRevisionLevel"]);
                tempDictionary["SupportedStandards"] = string.Empty;
                tempDictionary["DriveLetter"] = StringHelper.GetValue(item["Drive"]);
                tempDictionary["ReadableMedia"] = StringHelper.GetValue(string.Empty);
                tempDictionary["WritableMedia"] = StringHelper.GetValue(string.Empty);
                tempDictionary["WriteStrategy"] = StringHelper.GetValue(string.Empty);
                GetDriverInformation(StringHelper.GetValue(item["DeviceID"]), tempDictionary);
                tempDictionary["DIV"] = "DIV";
                list.Add(tempDictionary);

            }

            return list;

        }
        private static void GetDriverInformation(string deviceId, Dictionary<string, string> properties)
        {
            ManagementObjectCollection informations = Driver.Loader.GetInfoById(deviceId);
            if (informations != null)
            {
                foreach (ManagementObject information in informations)
                {
                    string driverDateRead = StringHelper.GetValue(information ["DriverDate"]);
                    var date = driverDateRead.Length >= 8? DateTime.ParseExact(driverDateRead.Substring(0, 8), "yyyyMMdd", new System.Globalization.CultureInfo("en-US")) : DateTime.Now;
                    properties["SpecificationVersion"] =
                        StringHelper.GetValue(information ["DriverVersion"])  + " " + date.ToString("MM-dd-yyyy")  ;
                    return;
                }
            }
        }
    }
}
