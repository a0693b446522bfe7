using LORRILIA.Core;
using NativeWifi;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;

namespace LORRILIA.Modules.Snapshot.NetworkDevices
{
    internal class InternetConnectionData
    {
        private string KeyWindowsRegistry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Access Connections.exe";


        public List<InternetConnection> GetInternetConnections()
        {
            WlanClient wifi = null;
            try
            {
                wifi = new WlanClient();
            }
            catch { }

            List<InternetConnection> result = new List<InternetConnection>();
            Boolean isConnected = false;
            var queryResults = QueryNetworkAdapters();
            foreach (ManagementObject o in queryResults)
            {
                try
                {
                    InternetConnection item = new InternetConnection();
                    item.ShowPanel = true;
                    item.DeviceName = Util.GetValue(o["Name"]);
                    item.AdapterType = Util.GetValue(o["AdapterType"]);
                    item.MacAddress = Util.GetValue(o["MACAddress"]);
                    item.ConnectionID = Util.GetValue(o["NetConnectionID"]);
                    item.Status = ((Loader.NetConnectionStatus)Convert.ToInt32(o["NetConnectionStatus"])).ToString();
                    item.Speed = Util.GetValue(o["Speed"]);
                    item.DeviceId = Util.GetValue(o["DeviceID"]);

                    isConnected = Convert.ToInt32(o["NetConnectionStatus"]) == (int)Loader.NetConnectionStatus.Connected && IsConnectedToInternet();

                    if (isConnected)
                    {
                        item.ShowPanel = true;
                    }
                    item.IsConnectedToInternet = isConnected.ToString();
                    if (isConnected)
                    {
                        item.TypeAccess = "Internet";
                    }
                    else
                    {
                        item.TypeAccess = "Local";
                    }

                    var queryResults2 = QueryNetworkAdapterConfiguration();
                    foreach (ManagementObject o2 in queryResults2)
                    {
                        try
                        {
                            bool ipEnabled = (bool)o2["ipEnabled"];
                            if (ipEnabled && o2["MACAddress"] != null && Core.Helper.StringHelper.Equals(o2["MACAddress"].ToString(), item.MacAddress))
                            {
                                string[] ip = (string[])o2["IPAddress"];
                                string[] mask = (string[])o2["IPSubnet"];
                                string[] dGateway = (string[])o2["DefaultIPGateway"];
                                if (ip != null)
                                {
                                    item.IP = ip[0];
                                }
                                if (mask != null)
                                {
                                    item.Mask = mask[0];
                                }
                                if (dGateway != null)
                                {
                                    item.DefaultGateway = dGateway[0];
                                }
                                item.DNSDomain = Util.GetValue(o2["DNSDomain"]);
                                item.DHCPServer = Util.GetValue(o2["DHCPServer"]);
                                item.DHCPEnabled = Util.GetValue(o2["DHCPEnabled"]);
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.getInstance().Handle(ex);
                        }
                    }

                    // WIRELESS/WIRED
                    string guidDevice = Util.GetValue(o["GUID"]).Replace("{", "").Replace("}", "");
                    string pnpDeviceId = Util.GetValue(o["PNPDeviceID"]);
                    
                    item.NetworkType = "WIRED";
                    item.WirelessSecurity = string.Empty;
                    item.WirelessName = string.Empty;
                    if (wifi != null && 0 < wifi.Interfaces.Length)
                    {
                        WlanClient.WlanInterface wlanInterface = wifi.Interfaces.FirstOrDefault(i => Core.Helper.StringHelper.Equals(i.InterfaceGuid.ToString(), guidDevice));
                        if (wlanInterface != null)
                        {
                            item.NetworkType = "WIRELESS";

                            if (!string.IsNullOrEmpty(item.IP))
                            {
                                if (wlanInterface.CurrentConnection.wlanSecurityAttributes.securityEnabled)
                                {
                                    item.WirelessSecurity = "True";
                                }
                                else
                                {
                                    item.WirelessSecurity = "False";
                                }

                                item.WirelessName = wlanInterface.CurrentConnection.profileName;
                            }

                            if (0 < wlanInterface.RadioState.PhyRadioState.Length)
                            {
                                WlanClient.WlanInterface.WlanPhyRadioState phyRadioState = wlanInterface.RadioState.PhyRadioState[0];
                                item.HardwareRadioState = phyRadioState.dot11HardwareRadioState == WlanClient.WlanInterface.Dot11RadioState.On;
                                item.SoftwareRadioState = phyRadioState.dot11SoftwareRadioState == WlanClient.WlanInterface.Dot11RadioState.On;
                            }
                        }
                    }

                    // Driver Name, Driver Version
                    try
                    {
                        var queryDriver = QuerySignedDrivers(pnpDeviceId);
                        foreach (ManagementObject q in queryDriver)
                        {
                            item.DriverProvider = Util.GetValue(q["DriverProviderName"]);
                            item.DriverVersion = Util.GetValue(q["DriverVersion"]);
                            break;
                        }
                    }
                    catch
                    {
                        item.DriverProvider = string.Empty;
                        item.DriverVersion = string.Empty;
                    }

                    item.AccessConnectionPath = GetAccessConnectionPath();

                    result.Add(item);
                }
                catch (Exception ex)
                {
                    ErrorHandler.getInstance().Handle(ex);
                }
            
            }

            if (wifi != null)
            {
                List<WlanClient.WlanInterface> lstWireless = wifi.Interfaces.Where(i => !result.Any(r => Core.Helper.StringHelper.Equals(r.NetworkType, "WIRELESS") && Core.Helper.StringHelper.Equals(r.DeviceName, i.InterfaceDescription))).ToList();
                foreach (WlanClient.WlanInterface wlanInterface in lstWireless)
                {
                    bool hardwareState = false;
                    bool softwareState = false;
                    if (0 < wlanInterface.RadioState.PhyRadioState.Length)
                    {
                        WlanClient.WlanInterface.WlanPhyRadioState phyRadioState = wlanInterface.RadioState.PhyRadioState[0];
                        hardwareState = phyRadioState.dot11HardwareRadioState == WlanClient.WlanInterface.Dot11RadioState.On;
                        softwareState = wlanInterface.RadioState.PhyRadioState[0].dot11SoftwareRadioState == WlanClient.WlanInterface.Dot11RadioState.On;
                    }

                    InternetConnection item = new InternetConnection() {
                        NetworkType = "WIRELESS",
                        ShowPanel = false,
                        IsConnectedToInternet = "False",
                        DeviceName = wlanInterface.InterfaceDescription,
                        HardwareRadioState = hardwareState,
                        SoftwareRadioState = softwareState
                    };

                    result.Add(item);
                }
            }

            return result;
        }

        [DllImport("wininet.dll")]
        private extern static bool InternetGetConnectedState(out int Description, int ReservedValue);

        public string GetAccessConnectionPath()
        {
            string path = "";
            using (RegistryKey appPathsKey = Core.Security.RegistryClass.GetRegistry(KeyWindowsRegistry))
            {
                if (appPathsKey != null)
                {
                    Object o = appPathsKey.GetValue("Path");
                    if (o != null)
                    {
                        string folder = o.ToString();
                        path = Path.Combine(folder, @"Access Connections.exe");
                    }
                }
            }
            return path;
        }

        public bool IsConnectedToInternet()
        {
            int desc;
            return InternetGetConnectedState(out desc, 0);
        }

        public ManagementObjectCollection QueryNetworkAdapters() {
            var wmiQuery = @"SELECT * FROM Win32_NetworkAdapter WHERE NetConnectionID IS NOT NULL AND NOT Description LIKE '%VPN%'";

            ManagementObjectSearcher searcher = new ManagementObjectSearcher(wmiQuery);
            return searcher.Get();
        }

        public ManagementObjectCollection QueryNetworkAdapterConfiguration() {
            var classTmp = new ManagementClass("Win32_NetworkAdapterConfiguration");
            return classTmp.GetInstances();
        }

        public ManagementObjectCollection QuerySignedDrivers(string deviceId) {
            var wmiQuery = "SELECT * FROM Win32_PnPSignedDriver WHERE DeviceId = '" + deviceId.Replace(@"\", @"\\").Replace("'", @"\'") + "'";

            ManagementObjectSearcher driverSearcher = new ManagementObjectSearcher(@"root\CIMV2", wmiQuery);
            return driverSearcher.Get();
        }

    }
}
