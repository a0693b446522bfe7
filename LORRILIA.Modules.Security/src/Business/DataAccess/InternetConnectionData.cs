/*
 * Builds one InternetConnection record per network adapter, mostly from WMI queries.
 * GetInternetConnections reads Win32_NetworkAdapter and then fills in each adapter's details. It
 * matches the adapter's MAC address against an IP-enabled Win32_NetworkAdapterConfiguration to get
 * addresses. It looks up the adapter's GUID among native Wi-Fi interfaces to mark it wired or
 * wireless. It reads the first signed-driver record for its PNP device id and adds a path taken
 * from the registry. Wi-Fi interfaces not yet listed as wireless are then added with ShowPanel
 * false. An exception while building one adapter goes to ErrorHandler, that adapter is left out,
 * and the others are still returned.
 */
namespace LORRILIA.Modules.Security.Business.DataAccess
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Runtime.InteropServices;
    using LORRILIA.Core;
    using LORRILIA.Core.Helper;
    using LORRILIA.Core.Security;
    using LORRILIA.Modules.Security.Entity;
    using Microsoft.Win32;
    using NativeWifi;


    internal class InternetConnectionData : Data, Interfaces.IInternetConnectionData
    {
        /// <summary>
        /// Integer codes of the NetConnectionStatus property of Win32_NetworkAdapter. A code with
        /// no member here, such as 13, still casts, and ToString then gives the digits "13".
        /// </summary>
        private enum NetConnectionStatus : int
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

        /// <summary>
        /// App Paths subkey read by GetAccessConnectionPath. Its "Path" value supplies the
        /// directory.
        /// </summary>
        private String KeyWindowsRegistry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Access Connections.exe";

        #region IInternetConnectionData Members

        public List<InternetConnection> GetInternetConnections()
        {
            // If WlanClient construction throws, the exception is swallowed and wlanClient stays
            // null. No adapter is then marked wireless and the extra Wi-Fi pass is skipped.
            WlanClient wlanClient = null;
            try
            {
                wlanClient = new WlanClient();
            }
            catch { }


            List<InternetConnection> result = new List<InternetConnection>();
            bool isInternetAvailable = false;
            // Only adapters that have a NetConnectionID and whose Description does not contain
            // "VPN" are returned.
            ManagementObjectCollection objNetworkAdapters = this.QueryNetworkAdapters();
            foreach (ManagementObject objNetworkAdapter in objNetworkAdapters)
            {
                // Any exception while filling this item drops the whole adapter from the result
                // after ErrorHandler handles it.
                try
                {
                    InternetConnection item = new InternetConnection();
                    item.ShowPanel = true;
                    item.DeviceName = Core.Util.GetValue(objNetworkAdapter["Name"]);
                    item.AdapterType = Core.Util.GetValue(objNetworkAdapter["AdapterType"]);
                    item.MacAddress = Core.Util.GetValue(objNetworkAdapter["MACAddress"]);
                    item.ConnectionID = Core.Util.GetValue(objNetworkAdapter["NetConnectionID"]);
                    item.Status = ((NetConnectionStatus)Convert.ToInt32(objNetworkAdapter["NetConnectionStatus"])).ToString();
                    item.Speed = Core.Util.GetValue(objNetworkAdapter["Speed"]);
                    item.DeviceId = Core.Util.GetValue(objNetworkAdapter["DeviceID"]);

                    // The adapter must report status 2 (Connected), and wininet must also report a
                    // connection for the machine as a whole. The second test is not per adapter,
                    // so every adapter with status 2 gets "True" while the machine is online.
                    // Status 7 (MediaDisconnected) always gives "False" and TypeAccess "Local".
                    isInternetAvailable = Convert.ToInt32(objNetworkAdapter["NetConnectionStatus"]) == (int)NetConnectionStatus.Connected && this.IsConnectedToInternet();
                    if (isInternetAvailable)
                    {
                        item.ShowPanel = true;
                    }
                    item.IsConnectedToInternet = isInternetAvailable.ToString();
                    if (isInternetAvailable)
                    {
                        item.TypeAccess = "Internet";
                    }
                    else
                    {
                        item.TypeAccess = "Local";
                    }

                    // The full configuration list is queried again for every adapter. The loop
                    // stops at the first IP-enabled entry whose MACAddress matches. An adapter
                    // with no match keeps IP, Mask, gateway and DNS/DHCP fields unset.
                    ManagementObjectCollection objNetworkAdapterConfigurations = this.QueryNetworkAdapterConfiguration();
                    foreach (ManagementObject objNetworkAdapterConfiguration in objNetworkAdapterConfigurations)
                    {
                        try
                        {
                            // A configuration whose ipEnabled cannot be cast to bool goes to
                            // ErrorHandler, and the loop moves on to the next configuration.
                            bool IPEnabled = (bool)objNetworkAdapterConfiguration["ipEnabled"];

                            if (IPEnabled && objNetworkAdapterConfiguration["MACAddress"] != null && LORRILIA.Core.Helper.StringHelper.Equals(objNetworkAdapterConfiguration["MACAddress"].ToString(), item.MacAddress))
                            {
                                string[] IPAddress = (string[])objNetworkAdapterConfiguration["IPAddress"];
                                string[] IPSubnet = (string[])objNetworkAdapterConfiguration["IPSubnet"];
                                string[] DefaultIPGateway = (string[])objNetworkAdapterConfiguration["DefaultIPGateway"];

                                if (IPAddress != null)
                                {
                                    item.IP = IPAddress[0];
                                }
                                if (IPSubnet != null)
                                {
                                    item.Mask = IPSubnet[0];
                                }
                                if (DefaultIPGateway != null)
                                {
                                    item.DefaultGateway = DefaultIPGateway[0];
                                }
                                item.DNSDomain = Core.Util.GetValue(objNetworkAdapterConfiguration["DNSDomain"]);
                                item.DHCPServer = Core.Util.GetValue(objNetworkAdapterConfiguration["DHCPServer"]);
                                item.DHCPEnabled = Core.Util.GetValue(objNetworkAdapterConfiguration["DHCPEnabled"]);
                                break;
                            }
                        }
                        catch (Exception exp)
                        {
                            ErrorHandler.getInstance().Handle(exp);
                        }
                    }

                    // Braces are stripped so the value can be compared with Guid.ToString(), whose
                    // default form has none. For example, "{1A2B-...}" becomes "1A2B-...".
                    string guidDevice = Core.Util.GetValue(objNetworkAdapter["GUID"]).Replace("{", "").Replace("}", "");
                    string pnpDeviceId = Core.Util.GetValue(objNetworkAdapter["PNPDeviceID"]);
                    // Defaults that hold unless a Wi-Fi interface with the same GUID is found
                    // below.
                    item.NetworkType = "WIRED";
                    item.WirelessSecurity = string.Empty;
                    item.WirelessName = string.Empty;

                    if (wlanClient != null && wlanClient.Interfaces.Length > 0)
                    {
                        // check if a wireless device
                        WlanClient.WlanInterface wi = wlanClient.Interfaces.FirstOrDefault(i => StringHelper.Equals(i.InterfaceGuid.ToString(), guidDevice));

                        if (wi != null)
                        {
                            item.NetworkType = "WIRELESS";
                            
                            // Security and profile name are read only when the MAC match above
                            // supplied an IP. Otherwise both stay empty.
                            if (!string.IsNullOrEmpty(item.IP))
                            {
                                if (wi.CurrentConnection.wlanSecurityAttributes.securityEnabled)
                                {
                                    item.WirelessSecurity = "True";
                                }
                                else
                                {
                                    item.WirelessSecurity = "False";
                                }

                                item.WirelessName = wi.CurrentConnection.profileName;
                            }
                            
                            // Only the first PHY's hardware and software radio states are used.
                            // With no PHY entries, both flags keep their defaults.
                            if (wi.RadioState.PhyRadioState.Length > 0)
                            {
                                WlanClient.WlanInterface.WlanPhyRadioState phyRadioState = wi.RadioState.PhyRadioState[0];
                                item.HardwareRadioState = phyRadioState.dot11HardwareRadioState == WlanClient.WlanInterface.Dot11RadioState.On;
                                item.SoftwareRadioState = phyRadioState.dot11SoftwareRadioState == WlanClient.WlanInterface.Dot11RadioState.On;
                            }

                        }
                    }

                    // A failed driver lookup blanks both driver fields but keeps the adapter. Only
                    // the first returned driver is used, and if none is returned the fields stay
                    // unset.
                    try
                    {
                        ManagementObjectCollection objSignedDrivers = this.QuerySignedDrivers(pnpDeviceId);
                        foreach (ManagementObject objSignedDriver in objSignedDrivers)
                        {
                            item.DriverProvider = Core.Util.GetValue(objSignedDriver["DriverProviderName"]);
                            item.DriverVersion = Core.Util.GetValue(objSignedDriver["DriverVersion"]);
                            break;
                        }
                    }
                    catch
                    {
                        item.DriverProvider = string.Empty;
                        item.DriverVersion = string.Empty;
                    }

                    // The registry is read once per adapter, and every item gets the same path.
                    item.AccessConnectionPath = this.GetAccessConnectionPath();

                    result.Add(item);
                }
                catch (Exception exp)
                {
                    ErrorHandler.getInstance().Handle(exp);
                }
            }

            // add remainings WI-FI adapters
            if (wlanClient != null)
            {
                // Selects Wi-Fi interfaces that no item already marked WIRELESS names, comparing
                // InterfaceDescription with DeviceName. The first loop matched by GUID instead.
                // Interfaces whose adapter was filtered out by the VPN condition or dropped after
                // an exception also end up here.
                List<WlanClient.WlanInterface> tmpIfs = wlanClient.Interfaces.Where(i => !result.Any(r => StringHelper.Equals(r.NetworkType, "WIRELESS") && StringHelper.Equals(r.DeviceName, i.InterfaceDescription))).ToList();
                foreach(WlanClient.WlanInterface tmpIf in tmpIfs)
                {
                    bool hardwareRadioState = false;
                    bool softwareRadioState = false;

                    if (tmpIf.RadioState.PhyRadioState.Length > 0)
                    {
                        WlanClient.WlanInterface.WlanPhyRadioState phyRadioState = tmpIf.RadioState.PhyRadioState[0];
                        hardwareRadioState = phyRadioState.dot11HardwareRadioState == WlanClient.WlanInterface.Dot11RadioState.On;
                        softwareRadioState = tmpIf.RadioState.PhyRadioState[0].dot11SoftwareRadioState == WlanClient.WlanInterface.Dot11RadioState.On;
                    }

                    // These items carry only type, name and radio state. They have no IP, MAC or
                    // driver, and they report not connected.
                    InternetConnection item = new InternetConnection() 
                    { 
                        NetworkType = "WIRELESS", 
                        ShowPanel = false, 
                        IsConnectedToInternet = false.ToString(),
                        DeviceName = tmpIf.InterfaceDescription,
                        HardwareRadioState = hardwareRadioState,
                        SoftwareRadioState = softwareRadioState
                    };
                    result.Add(item);
                }
            }
            
            return result;
        }

        #endregion

        /// <summary>
        /// Returns "" when the key or its "Path" value is missing. Otherwise the directory is
        /// joined with the executable name, for example "C:\Tools" plus that name.
        /// </summary>
        public string GetAccessConnectionPath()
        {
            string ret = "";

            // GetRegistry may return null, which the condition below checks before the value is
            // read.
            using (RegistryKey key = RegistryClass.GetRegistry(KeyWindowsRegistry))
            {
                if (key != null && key.GetValue("Path") != null)
                {
                    string tmpValue = key.GetValue("Path").ToString();
                    ret = Path.Combine(tmpValue, "Access Connections.exe");
                }
            }

            return ret;
        }

        /// <summary>
        /// Asks wininet whether the system has a connection. The connection-type flags in
        /// description are discarded, and the reserved argument must be 0.
        /// </summary>
        public bool IsConnectedToInternet()
        {
            int description;
            return InternetGetConnectedState(out description, 0);
        }

        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int Description, int ReservedValue);

        /// <summary>
        /// Returns the searcher's collection. The caller enumerates it, and that is when the WMI
        /// query results are read.
        /// </summary>
        public ManagementObjectCollection QueryNetworkAdapters()
        {
            string queryNetworkAdapters = "SELECT * FROM Win32_NetworkAdapter WHERE NetConnectionID IS NOT NULL AND NOT Description LIKE '%VPN%'";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(queryNetworkAdapters);
            return searcher.Get();
        }

        /// <summary>
        /// Returns every configuration without a filter. The caller picks the right one by MAC
        /// address.
        /// </summary>
        public ManagementObjectCollection QueryNetworkAdapterConfiguration()
        {
            ManagementClass managementClass = new ManagementClass("Win32_NetworkAdapterConfiguration");
            return managementClass.GetInstances();
        }

        public ManagementObjectCollection QuerySignedDrivers(string deviceId)
        {
            // Backslashes are doubled and single quotes escaped so the id fits inside the WQL
            // string literal. For example, PCI\VEN_1 becomes PCI\\VEN_1. Any exception raised here
            // is caught by the caller, which blanks the driver fields.
            string query = "SELECT * FROM Win32_PnPSignedDriver WHERE DeviceId = '" + deviceId.Replace(@"\", @"\\").Replace("'", @"\'") + "'";
            ManagementObjectSearcher objSearcher = new ManagementObjectSearcher(@"root\CIMV2", query);
            return objSearcher.Get();
        }
    }
}
