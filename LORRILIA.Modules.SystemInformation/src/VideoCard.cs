using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Globalization;
using LORRILIA.Core;

namespace LORRILIA.Modules.SystemInformation
{
    /// <summary>
    /// Data class with all access to os and gets data from data source;
    /// </summary>
    class VideoCard
    {
        /**
         * This apii for to use WMI base class to Win32_VideoController class to get all kinds of video card information 
         * and then put this results to dictionary.
         * @return to return this dictionary object
         */
        public static List<Dictionary<string, string>> GetVideoCard()
        {
            List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
            string query = "SELECT * FROM Win32_VideoController ";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", query);
            ManagementObjectCollection tableCollection = searcher.Get();

            foreach (ManagementObject wmi in tableCollection)
            {
                Dictionary<string, string> videoResults = new Dictionary<string, string>();
                videoResults["Name"] = Util.GetValue(wmi["Caption"]);
                videoResults["VideoCardMemory"] = Util.ConvertBytesToAppropriateUnit((decimal)Util.GetValueFloat(wmi["AdapterRAM"]));
                videoResults["DriverProvider"] = Util.GetValue(wmi["AdapterCompatibility"]);
                DateTime? driverDate = parseDriverDate(wmi["DriverDate"]);
                // The DriverVersion key is written only when a driver date exists, so consumers
                // must handle its absence. DriverVersionOnly is always set.
                if (driverDate.HasValue)
                {
                    videoResults["DriverVersion"] = Util.GetValue(wmi["DriverVersion"]) + " " + driverDate.Value.ToString("MM-dd-yyyy");
                }
                videoResults["DeviceID"] = Util.GetValue(wmi["DeviceID"]);
                videoResults["VideoCardName"] = Util.GetValue(wmi["Name"]);
                videoResults["DriverVersionOnly"] = Util.GetValue(wmi["DriverVersion"]);
                videoResults["PNPDeviceID"] = Util.GetValue(wmi["PNPDeviceID"]);
                // The configuration query is not filtered per adapter, so every card receives the
                // values of the first Win32_VideoConfiguration row, and the query repeats once per
                // card.
                GetVideoConfiguration(videoResults);
                videoResults["DIV"] = "DIV";
                result.Add(videoResults);
            }
            return result;
        }

        private static DateTime? parseDriverDate(object driverDate)
        {
            DateTime? result = null;
            string converted = Util.GetValue(driverDate);
            // DriverDate is a WMI datetime string whose first eight characters are yyyyMMdd. Only
            // those are parsed, with a fixed culture so the result does not depend on machine
            // settings. A shorter or malformed value throws here, and nothing in this class
            // catches it.
            if (!string.IsNullOrEmpty(converted))
                result = DateTime.ParseExact(converted.Substring(0, 8), "yyyyMMdd", new CultureInfo("en-US"));

            return result;
        }

        /*
         * This api to Win32_VideoConfiguration class by using WMI base class to Win32_VideoConfiguration class to get all kinds of video card configration information and then put this results to dictionary.
         * 
         */
        private static void GetVideoConfiguration(Dictionary<string, string> properties)
        {
            try
            {
                string query = "SELECT * FROM Win32_VideoConfiguration ";
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", query);

                ManagementObjectCollection tableCollection = searcher.Get();

                // An empty result is sent into the catch block so both keys still exist, as empty
                // strings.
                if (tableCollection.Count == 0)
                {
                    throw new Exception("Zero");
                }

                foreach (ManagementObject wmi in tableCollection)
                {
                    properties["VideoCardChipType"] = Util.GetValue(wmi["AdapterChipType"]);
                    properties["VideoCardBIOS"] = Util.GetValue(wmi["AdapterCompatibility"]);
                    break;
                }
            }
            catch
            {
                properties["VideoCardChipType"] = string.Empty;
                properties["VideoCardBIOS"] = string.Empty;
            }

        }
    }
}
