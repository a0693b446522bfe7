/*
 * Queries WMI for Plug and Play entities whose Status is 'Error', turns each into a
 * DeviceManagerInfo, and drops those that IsVPN recognises as VPN or virtual network adapters. It
 * is the data source behind DeviceManagerBusiness's parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Management;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.SystemInformation.Entity;

namespace LORRILIA.Modules.SystemInformation.Business
{
    class DeviceManagerData : Data.Data, IDeviceManagerData
    {
        public List<DeviceManagerInfo> GetDeviceManager()
        {
            List<DeviceManagerInfo> deviceList = new List<DeviceManagerInfo>();
            StringBuilder query = new StringBuilder();
            query.Append("SELECT Manufacturer, DeviceId, Status, Description, Name FROM Win32_PnPEntity WHERE Status = 'Error'");
            DeviceManagerInfo device = null;

            ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", query.ToString());

            foreach (ManagementObject mo in searcher.Get())
            {
                device = new DeviceManagerInfo();
                string name = Util.GetValue(mo["Name"]);
                string man = Util.GetValue(mo["Manufacturer"]);

                // The status is one of two fixed keys chosen by the manufacturer value: exactly
                // the empty string gives the not-installed key, and any other value, null
                // included, gives the disabled key.
                string Status = "DeviceManagerNotInstalled";
                if (man != String.Empty)
                    Status = "DeviceManagerDisabled";

                device.DeviceId = Util.GetValue(mo["DeviceId"]);
                device.Name = name;
                device.Description = Util.GetValue(mo["Description"]);
                device.Status = Status;

                if (!this.IsVPN(device))
                {
                    deviceList.Add(device);
                }
            }

            return deviceList;
        }

        private bool IsVPN(DeviceManagerInfo device)
        {
            bool isVPN = false;

            // Matching uses the upper-cased name; a null or empty name is never treated as VPN, so
            // that device is kept.
            if (!String.IsNullOrEmpty(device.Name))
            {
                string name = StringHelper.ToUpper(device.Name);

                if (name.Contains("VPN") || name.Contains("AGN"))
                {
                    isVPN = true;
                }
                else if (name.Contains("ANYCONNECT") && name.Contains("VIRTUAL MINIPORT ADAPTER"))
                {
                    isVPN = true;
                }
                else if (name.Contains("VIRTUAL") && name.Contains("ADAPTER"))
                {
                    if (name.Contains("NETWORK") || name.Contains("ETHERNET"))
                    {
                        isVPN = true;
                    }
                }
            }

            return isVPN;
        }
    }
}
