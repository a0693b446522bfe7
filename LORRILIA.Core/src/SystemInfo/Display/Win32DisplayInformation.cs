using System;
using System.Collections.Generic;
using System.Management;
using System.Text;

namespace LORRILIA.Core.SystemInfo.Display
{
    /// <summary>
    /// A monitor attached to the machine.
    /// </summary>
    public class DisplayInformation
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Manufacturer { get; set; }
        public string ProductCode { get; set; }
        public string SerialNumber { get; set; }
        public string ScreenWidth { get; set; }
        public string ScreenHeight { get; set; }
    }

    /// <summary>
    /// The machine's monitors from WMI: Win32_DesktopMonitor (one per monitor, keyed by its PnP device id), with the
    /// EDID identity that root\WMI's WmiMonitorID gives for the same device (its InstanceName is the PnP id plus "_0").
    /// </summary>
    public static class Win32DisplayInformation
    {
        public static Dictionary<string, DisplayInformation> LoadDisplays()
        {
            Dictionary<string, DisplayInformation> displays = new Dictionary<string, DisplayInformation>(StringComparer.OrdinalIgnoreCase);
            foreach (ManagementObject monitor in new ManagementObjectSearcher(@"root\CIMV2", "SELECT * FROM Win32_DesktopMonitor").Get())
            {
                string id = Util.GetValue(monitor["PNPDeviceID"]);
                displays[id] = new DisplayInformation
                {
                    Id = id,
                    Name = Util.GetValue(monitor["Name"]),
                    Manufacturer = Util.GetValue(monitor["MonitorManufacturer"]),
                    ScreenWidth = Util.GetValue(monitor["ScreenWidth"]),
                    ScreenHeight = Util.GetValue(monitor["ScreenHeight"])
                };
            }

            foreach (ManagementObject monitorId in new ManagementObjectSearcher(@"root\WMI", "SELECT * FROM WmiMonitorID").Get())
            {
                string instance = Util.GetValue(monitorId["InstanceName"]);
                DisplayInformation display;
                if (displays.TryGetValue(instance.Substring(0, Math.Max(0, instance.LastIndexOf('_'))), out display))
                {
                    display.Name = Text(monitorId["UserFriendlyName"], display.Name);
                    display.Manufacturer = Text(monitorId["ManufacturerName"], display.Manufacturer);
                    display.ProductCode = Text(monitorId["ProductCodeID"], "");
                    display.SerialNumber = Text(monitorId["SerialNumberID"], "");
                }
            }
            return displays;
        }

        // WmiMonitorID's strings are arrays of character codes, padded with zeros.
        private static string Text(object codes, string otherwise)
        {
            StringBuilder text = new StringBuilder();
            foreach (object code in codes as Array ?? new object[0])
            {
                int character = Convert.ToInt32(code);
                if (character != 0)
                {
                    text.Append((char)character);
                }
            }
            return text.Length > 0 ? text.ToString() : otherwise;
        }
    }
}
