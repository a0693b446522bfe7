using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Core.Security;
using LORRILIA.Modules.SystemInformation.DataInterface;
using LORRILIA.Modules.SystemInformation.Entity;
using Microsoft.Win32;
using System.IO;
using System.Runtime.InteropServices;
using Interop = NativeWifi;

using WlanClient = NativeWifi.WlanClient;



namespace LORRILIA.Modules.SystemInformation.Data
{
    internal class InternetConnectionData : Data, IInternetConnectionData
    {
        #region Constructors and Destructors

        [DllImport("wininet.dll")]

        private extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

        #endregion

        string KeyWindowsRegistry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Access Connections.exe";

        #region Public Methods and Operators
        public List<InternetConnection> GetInternetConnections()
        {
            Interop.WlanClient wlanClient = null;
            try
            {
                wlanClient = new Interop.WlanClient();
            }
            catch
            {
            }
            List<InternetConnection> result = new List<InternetConnection>();
            bool isConnectedToInternet = false;

            ManagementObjectCollection moc = this.QueryNetworkAdapters();
            foreach (ManagementObject adapter in moc)
            {
                try
                {
                    InternetConnection ic = new InternetConnection();
                    ic.ShowPanel = true;
                    ic.DeviceName = LORRILIA.Core.Util.GetValue(adapter["Name"]);
                    ic.AdapterType = LORRILIA.Core.Util.GetValue(adapter["AdapterType"]);
                    ic.MacAddress = LORRILIA.Core.Util.GetValue(adapter["MACAddress"]);
                    ic.ConnectionID = LORRILIA.Core.Util.GetValue(adapter["NetConnectionID"]);
                    ic.Status = ((NetConnectionStatus)Convert.ToInt32(adapter["NetConnectionStatus"])).ToString();
                    ic.Speed = LORRILIA.Core.Util.GetValue(adapter["Speed"]);
                    ic.DeviceId = LORRILIA.Core.Util.GetValue(adapter["DeviceID"]);
                    isConnectedToInternet = Convert.ToInt32(adapter["NetConnectionStatus"]) == (int)NetConnectionStatus.Connected && this.IsConnectedToInternet();
                    if (isConnectedToInternet)
                    {
                        ic.ShowPanel = true;
                    }
                    ic.IsConnectedToInternet = isConnectedToInternet.ToString();

                    if (isConnectedToInternet)
                    {
                        ic.TypeAccess = "Internet";
                    }
                    else
                    {
                        ic.TypeAccess = "Local";
                    }

                    ManagementObjectCollection items = this.QueryNetworkAdapterConfiguration();
                    foreach (ManagementObject config in items)
                    {
                        try
                        {
                            bool ipEnabled = (bool)config["ipEnabled"];

                            if (ipEnabled && config["MACAddress"] != null && StringHelper.Equals(config["MACAddress"].ToString(), ic.MacAddress))
                            {
                                string[] address = (string[])config["IPAddress"];
                                string[] mask = (string[])config["IPSubnet"];
                                string[] gw = (string[])config["DefaultIPGateway"];

                                if (address != null)
                                {
                                    ic.IP = address[0];
                                }
                                if (mask != null)
                                {
                                    ic.Mask = mask[0];
                                }
                                if (gw != null)
                                {
                                    ic.DefaultGateway = gw[0];
                                }
                                ic.DNSDomain = LORRILIA.Core.Util.GetValue(config["DNSDomain"]);
                                ic.DHCPServer = LORRILIA.Core.Util.GetValue(config["DHCPServer"]);
                                ic.DHCPEnabled = LORRILIA.Core.Util.GetValue(config["DHCPEnabled"]);
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.getInstance().Handle(ex);
                        }
                    }

                    string guidDevice = LORRILIA.Core.Util.GetValue(adapter["GUID"]).Replace("{", "").Replace("}", "");
                    string pnpDeviceId = LORRILIA.Core.Util.GetValue(adapter["PNPDeviceID"]);

                    ic.NetworkType = "WIRED";
                    ic.WirelessSecurity = string.Empty;
                    ic.WirelessName = string.Empty;
                    if (wlanClient != null && 0 < wlanClient.Interfaces.Length)
                    {
                        Interop.WlanClient.WlanInterface wlanInterface = wlanClient.Interfaces.FirstOrDefault(i => StringHelper.Equals(i.InterfaceGuid.ToString(), guidDevice));
                        if (wlanInterface != null)
                        {
                            ic.NetworkType = "WIRELESS";

                            if (!string.IsNullOrEmpty(ic.IP))
                            {
                                if (wlanInterface.CurrentConnection.wlanSecurityAttributes.securityEnabled)
                                {
                                    ic.WirelessSecurity = "True";
                                }
                                else
                                {
                                    ic.WirelessSecurity = "False";
                                }
                                ic.WirelessName = wlanInterface.CurrentConnection.profileName;
                            }

                            if (0 < wlanInterface.RadioState.PhyRadioState.Length)
                            {
                                Interop.WlanClient.WlanInterface.WlanPhyRadioState phyRadioState = wlanInterface.RadioState.PhyRadioState[0];
                                ic.HardwareRadioState = phyRadioState.dot11HardwareRadioState == WlanClient.WlanInterface.Dot11RadioState.On;
                                ic.SoftwareRadioState = phyRadioState.dot11SoftwareRadioState == WlanClient.WlanInterface.Dot11RadioState.On;
                            }
                        }
                    }

                    try
                    {
                        ManagementObjectCollection drivers = this.QuerySignedDrivers(pnpDeviceId);
                        foreach (ManagementObject driver in drivers)
                        {
                            ic.DriverProvider = LORRILIA.Core.Util.GetValue(driver["DriverProviderName"]);
                            ic.DriverVersion = LORRILIA.Core.Util.GetValue(driver["DriverVersion"]);
                            break;
                        }
                    }
                    catch
                    {
                        ic.DriverProvider = string.Empty;
                        ic.DriverVersion = string.Empty;
                    }
                    ic.AccessConnectionPath = GetAccessConnectionPath();

                    result.Add(ic);
                }
                catch (Exception ex)
                {
                    ErrorHandler.getInstance().Handle(ex);
                }
            }

            if (wlanClient != null)
            {
                IEnumerable<Interop.WlanClient.WlanInterface> except = wlanClient.Interfaces.Where(i => !result.Any(r => StringHelper.Equals(r.NetworkType, "WIRELESS") && StringHelper.Equals(r.DeviceName, i.InterfaceDescription)));
                foreach (Interop.WlanClient.WlanInterface wlanInterface in except.ToList())
                {
                    bool hardwareRadioState = false;
                    bool softwareRadioState = false;
                    if (0 < wlanInterface.RadioState.PhyRadioState.Length)
                    {
                        Interop.WlanClient.WlanInterface.WlanRadioState wlanRadioState = wlanInterface.RadioState;
                        hardwareRadioState = wlanRadioState.PhyRadioState[0].dot11HardwareRadioState == WlanClient.WlanInterface.Dot11RadioState.On;
                        softwareRadioState = wlanInterface.RadioState.PhyRadioState[0].dot11SoftwareRadioState == WlanClient.WlanInterface.Dot11RadioState.On;
                    }

                    InternetConnection result2 = new InternetConnection
                    {
                        NetworkType = "WIRELESS",
                        ShowPanel = false,
                        IsConnectedToInternet = "False",
                        DeviceName = wlanInterface.InterfaceDescription,
                        HardwareRadioState = hardwareRadioState,
                        SoftwareRadioState = softwareRadioState
                    };
                    result.Add(result2);
                }
            }
            return result;
        }


        public string GetAccessConnectionPath()
        {
            string result = "";

            using (RegistryKey regKey = RegistryClass.GetRegistry(KeyWindowsRegistry))
            {
                if (regKey != null)
                {
                    // Path
                    var path = regKey.GetValue("Path");
                    if (path != null)
                    {
                        result = Path.Combine(path.ToString(), "Access Connections.exe");
                    }
                }
            }

            return result;
        }

        public bool IsConnectedToInternet()
        {
            int description = 0;
            return InternetGetConnectedState(out description, 0);
        }

        public ManagementObjectCollection QueryNetworkAdapters()
        {
            string query = "SELECT * FROM Win32_NetworkAdapter WHERE NetConnectionID IS NOT NULL AND NOT Description LIKE '%VPN%'";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
            return searcher.Get();
        }

        public ManagementObjectCollection QueryNetworkAdapterConfiguration()
        {
            ManagementClass searcher = new ManagementClass("Win32_NetworkAdapterConfiguration");
            return searcher.GetInstances();
        }

        public ManagementObjectCollection QuerySignedDrivers(string deviceId)
        {
            string escapedDeviceId = deviceId.Replace("\\", "\\\\").Replace("'", "\\'");
            string query = "SELECT * FROM Win32_PnPSignedDriver WHERE DeviceId = '" + escapedDeviceId + "'";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", query);
            return searcher.Get();
        }
        #endregion

        #region Enums
        private enum NetConnectionStatus
        {
            Disconnected = 0,
            Connecting = 1,
            Connected = 2,
            Disconnecting = 3,
            HardwareNotPresent = 4,
            HardwareDisabled = 5,
            HardwareMalfunction = 6,
            MediaDisconnected = 7,
            Authenticating = 8,
            AuthenticationSucceeded = 9,
            AuthenticationFailed = 10,
            InvalidAddress = 11,
            CredentialsRequired = 12
        }

        #endregion
    }
}
