/*
 * Lists Plug and Play devices that WMI reports in Error status, skipping devices whose names look
 * like virtual or VPN network adapters. Each WMI result becomes a DeviceManagerInfo. Its Status is
 * not the WMI status but a label chosen by whether a manufacturer was read. IsVPN is the only
 * filter between the query and the returned list.
 */
using LORRILIA.Core.Helper;
using System;
using System.Collections.Generic;
using System.Management;
using System.Text;
using LORRILIA.Modules.Diagnostic.Entity;
using LORRILIA.Core;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal class DeviceManagerData : Data, IDeviceManagerData
    {
        #region Methods
        /// <summary>
        /// Gets the list of device manager
        /// </summary>
        /// <returns>A list of device with error on Device Manager.</returns>
        public List<DeviceManagerInfo> GetDeviceManager()
        {
            List<DeviceManagerInfo> _list = new List<DeviceManagerInfo>();
            StringBuilder _strWMIQuery = new StringBuilder();
            // The WQL filter ensures that only devices in Error status come back; Status is
            // selected but never read below.
            _strWMIQuery.Append("SELECT Manufacturer, DeviceId, Status, Description, Name FROM Win32_PnPEntity WHERE Status = 'Error'");
            DeviceManagerInfo DMInfo = null;

            ManagementObjectSearcher obj = new ManagementObjectSearcher(@"root\CIMV2", _strWMIQuery.ToString());
            foreach (ManagementObject mobj in obj.Get())
            {
                DMInfo = new DeviceManagerInfo();
                String _strName    = Util.GetValue(mobj["Name"]);
                String _strVendor  = Util.GetValue(mobj["Manufacturer"]);
                // A device with no manufacturer text is labelled DeviceManagerNotInstalled, and
                // one with any manufacturer text is labelled DeviceManagerDisabled.
                String _strStatus  = "DeviceManagerNotInstalled";
                if (_strVendor != string.Empty)
                {
                    _strStatus = "DeviceManagerDisabled";
                }

                DMInfo.DeviceId = Util.GetValue(mobj["DeviceId"]);
                DMInfo.Name = _strName;
                DMInfo.Description = Util.GetValue(mobj["Description"]);
                DMInfo.Status = _strStatus;
                // Devices matched by IsVPN are dropped, so an empty list can mean either no device
                // errors or only VPN-like devices in error.
                if (!IsVPN(DMInfo))
                {
                    _list.Add(DMInfo);
                }
            }

            return _list;
        }
        #endregion

        /// <summary>
        /// Verify if the device is a VPN, that need a especial instalation
        /// </summary>
        /// <param name="device">Device in error in Device Manager.</param>
        /// <returns>True if the device is a VPN; otherwise , false.</returns>
        private bool IsVPN(DeviceManagerInfo device)
        {
            bool vpn = false;

            if (!string.IsNullOrEmpty(device.Name))
            {
                // Matching is done on the upper-cased name, so letter case does not matter.
                var device_name = StringHelper.ToUpper(device.Name);
                if (device_name.Contains("VPN") || device_name.Contains("AGN"))
                {
                    vpn = true;
                }
                else if (device_name.Contains("ANYCONNECT") && device_name.Contains("VIRTUAL MINIPORT ADAPTER"))
                {
                    vpn = true;
                }
                else if (device_name.Contains("VIRTUAL") && device_name.Contains("ADAPTER"))
                {
                    if (device_name.Contains("NETWORK") || device_name.Contains("ETHERNET"))
                    {
                        vpn = true;
                    }
                }
            }

            return vpn;
        }
    }
}
