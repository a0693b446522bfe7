/*
 * Reads printers through a WMI query on root\CIMV2 and returns one string dictionary per printer,
 * holding its caption, driver name, device ID and default flag.
 */
using LORRILIA.Core.Helper;
using System;
using System.Collections.Generic;
using System.Management;

namespace LORRILIA.Modules.Snapshot.Printers
{
    public class Printers
    {
        public static List<Dictionary<String, String>> GetPrinters()
        {
            List<Dictionary<String, String>> ret = new List<Dictionary<string, string>>();
            // The filter drops only printers whose caption equals Fax; every other printer row is
            // returned.
            String queryString = "SELECT * FROM Win32_Printer WHERE Caption <> 'Fax'";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", queryString);
            ManagementObjectCollection queryCollection = searcher.Get();
            foreach (ManagementObject item in queryCollection)
            {
                Dictionary<String, String> itemDic = new Dictionary<string, string>();

                itemDic["Name"] = StringHelper.GetValue(item["Caption"]);
                itemDic["Model"] = StringHelper.GetValue(item["DriverName"]);
                itemDic["Path"] = StringHelper.GetValue(item["DeviceID"]);
                itemDic["IsDefault"] = StringHelper.GetValue(item["Default"]);
                // Every dictionary also gets a DIV key whose value is that same text.
                itemDic["DIV"] = "DIV";
                ret.Add(itemDic);
            }
            // An empty list comes back when no printer matches the query.
            return ret;
        }
    }
}
