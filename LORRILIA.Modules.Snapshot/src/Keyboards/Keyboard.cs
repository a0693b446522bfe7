using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using LORRILIA.Modules.Snapshot.Driver;
using LORRILIA.Core;
using System.Globalization;
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.Snapshot.Keyboards
{
    public class Keyboard
    {
        public static List<Dictionary<string, string>> GetKeyboards()
        {
            var list = new List<Dictionary<string, string>>();

            const string query = "SELECT * FROM Win32_Keyboard ";
            ManagementObjectSearcher searcher =
                new ManagementObjectSearcher(@"root\CIMV2", query);
            ManagementObjectCollection resultCollection = searcher.Get();
            var deviceIdList = new List<string>();
            foreach (ManagementObject item in resultCollection)
            {
                var tempDictionary = new Dictionary<String, String>();
                var deviceId = StringHelper.GetValue(item["DeviceId"]);
                var count = deviceIdList.Where(x => x.Equals(deviceId)).Count();
                if(count > 0)
                {
                    deviceId+="_" + count;
                }
                tempDictionary["DeviceId"] = deviceId;
                tempDictionary["Name"] = StringHelper.GetValue(item["Description"]);
                tempDictionary["DriverPath"] = StringHelper.GetValue(string.Empty);
                GetDriverInformation(StringHelper.GetValue(item["DeviceId"]), tempDictionary);
                tempDictionary["DIV"] = "DIV";
                list.Add(tempDictionary);
                deviceIdList.Add(deviceId);
            }

            return list;
        }
        private static void GetDriverInformation(string deviceId, Dictionary<string, string> properties)
        {
            ManagementObjectCollection informations = Driver.Loader.GetInfoById(deviceId);
            if (informations != null)
            {
                try
                {
                    foreach (ManagementObject information in informations)
                    {
                        properties["Manufacturer"] = StringHelper.GetValue(information["Manufacturer"]);
                        try
                        {
                            DateTime convertedDateTime = DateTime.ParseExact(StringHelper.GetValue(information["DriverDate"]).Substring(0, 8), "yyyyMMdd", new CultureInfo("en-US"));
                            properties["DriverVersion"] = StringHelper.GetValue(information["DriverVersion"]) + " " + convertedDateTime.ToString("MM-dd-yyyy");
                        }
                        catch (Exception Exception)
                        {
                            Logger.GetInstance().Error(new object[] { "Could not get driver version", Exception });
                        }
                        return;
                    }
                }
                catch (Exception Exception)
                {
                    Logger.GetInstance().Error(new object[] { "Could not get driver information", Exception });
                }
            }
        }
    }
}
