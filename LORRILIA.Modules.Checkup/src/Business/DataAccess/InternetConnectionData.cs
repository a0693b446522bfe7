/*
 * Builds a list of InternetConnection records, one per WMI network adapter, and fills each from
 * three more sources. IP settings come from Win32_NetworkAdapterConfiguration, matched by MAC
 * address. Wireless details come from the Native Wifi client, matched by interface GUID. Driver
 * data comes from Win32_PnPSignedDriver, matched by PNP device id. Internet reachability uses the
 * wininet InternetGetConnectedState call, and the Access Connections path is read from a registry
 * App Paths key. Any Wifi interface not yet listed as wireless is then added as a hidden, offline
 * entry.
 */
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Core.Security;
using LORRILIA.Modules.Checkup.Business.DataAccess.Interfaces;
using LORRILIA.Modules.Checkup.Entity;
using Microsoft.Win32;
using NativeWifi;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;

namespace LORRILIA.Modules.Checkup.Business.DataAccess
{
    internal class InternetConnectionData : Data, IInternetConnectionData
    {
        #region Fields

        /// <summary>
        ///     String que representa la Key del Registro de Windows
        ///     donde existe la ruta del Access Connections
        /// </summary>
        private String KeyWindowsRegistry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Access Connections.exe";

        #endregion Fields

        #region Methods

        /// <summary>
        ///     Get internet connections
        /// </summary>
        /// <returns></returns>
        public List<InternetConnection> GetInternetConnections()
        {
            // Creating the Native Wifi client can throw, and the empty catch leaves it null. In
            // that case both the wireless lookup per adapter and the extra wireless pass at the
            // end are skipped, so only WMI data is used.
            WlanClient wlanClient = null;
            try
            {
                wlanClient = new WlanClient();
            }
            catch
            {
            }
            List<InternetConnection> internetConnections = new List<InternetConnection>();
            ManagementObjectCollection queryNetworkAdapters = this.QueryNetworkAdapters();
            foreach (ManagementObject networkAdapter in queryNetworkAdapters)
            {
                // An exception anywhere before the driver block is logged through ErrorHandler,
                // and that adapter is left out of the result; the remaining adapters are still
                // processed.
                try
                {
                    InternetConnection internetConnection = new InternetConnection();
                    internetConnection.ShowPanel = true;
                    internetConnection.DeviceName = Util.GetValue(networkAdapter["Name"]);
                    internetConnection.AdapterType = Util.GetValue(networkAdapter["AdapterType"]);
                    internetConnection.MacAddress = Util.GetValue(networkAdapter["MACAddress"]);
                    internetConnection.ConnectionID = Util.GetValue(networkAdapter["NetConnectionID"]);
                    // The raw integer becomes its enum name, so 2 gives "Connected". A null
                    // property converts to 0, which gives "Disconnected". A code outside 0 to 12
                    // has no enum name, so its digits are used as the text.
                    internetConnection.Status =
                        ((NetConnectionStatus)Convert.ToInt32(networkAdapter["NetConnectionStatus"])).ToString();
                    internetConnection.Speed = Util.GetValue(networkAdapter["Speed"]);
                    internetConnection.DeviceId = Util.GetValue(networkAdapter["DeviceID"]);

                    // The wininet check is only called when the adapter itself reports Connected
                    // (2). It answers for the whole machine, so every connected adapter gets the
                    // same result while any route to the Internet is up.
                    Boolean isConnectedToInternet = Convert.ToInt32(networkAdapter["NetConnectionStatus"]) == (int)NetConnectionStatus.Connected && this.IsConnectedToInternet();
                    if (isConnectedToInternet)
                        internetConnection.ShowPanel = true;

                    internetConnection.IsConnectedToInternet = isConnectedToInternet.ToString();
                    if (isConnectedToInternet)
                        internetConnection.TypeAccess = "Internet";
                    else
                        internetConnection.TypeAccess = "Local";

                    //aqui empieza a recoger datos de Win32_NetworkAdapterConfiguration
                    ManagementObjectCollection adapterConfigurationCollection = this.QueryNetworkAdapterConfiguration();
                    // All configuration instances are enumerated again for each adapter. The first
                    // entry that is IP-enabled and has the same MAC is copied, and the break stops
                    // the scan there.
                    foreach (ManagementObject adapterConfiguration in adapterConfigurationCollection)
                    {
                        try
                        {
                            // The unboxing cast throws if ipEnabled is null. The inner catch then
                            // logs the error and moves on to the next configuration entry, so one
                            // bad entry does not drop the adapter.
                            bool isEnabled = (bool) adapterConfiguration["ipEnabled"];
                            if (isEnabled &&
                                adapterConfiguration["MACAddress"] != null &&
                                StringHelper.Equals(adapterConfiguration["MACAddress"].ToString(), internetConnection.MacAddress))
                            {
                                string[] ipAddress = (string[]) adapterConfiguration["IPAddress"];
                                string[] mask = (string[]) adapterConfiguration["IPSubnet"];
                                string[] defaultGateway = (string[]) adapterConfiguration["DefaultIPGateway"];
                                if (ipAddress != null)
                                    internetConnection.IP = ipAddress[0];
                                if (mask != null)
                                    internetConnection.Mask = mask[0];
                                if (defaultGateway != null)
                                    internetConnection.DefaultGateway = defaultGateway[0];
                                internetConnection.DNSDomain = Util.GetValue(adapterConfiguration["DNSDomain"]);
                                internetConnection.DHCPServer = Util.GetValue(adapterConfiguration["DHCPServer"]);
                                internetConnection.DHCPEnabled = Util.GetValue(adapterConfiguration["DHCPEnabled"]);
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            ErrorHandler.getInstance().Handle(ex);
                        }
                    }

                    //Conseguie el nombre de la conexión
                    String guidDevice = Util.GetValue(networkAdapter["GUID"]).Replace("{", "").Replace("}", "");
                    // The PNP device id is kept for the signed driver query further down.
                    String pnpDeviceId = Util.GetValue(networkAdapter["PNPDeviceID"]);
                    // Every adapter starts as WIRED with empty wireless fields. These values are
                    // only overwritten when a Wifi interface's GUID matches the adapter's WMI
                    // GUID, after the braces have been stripped from that GUID.
                    internetConnection.NetworkType = "WIRED";
                    internetConnection.WirelessSecurity = String.Empty;
                    internetConnection.WirelessName = String.Empty;
                    if (wlanClient != null &&
                        0 < wlanClient.Interfaces.Length)
                    {
                        WlanClient.WlanInterface wlanInterface =
                            wlanClient.Interfaces.FirstOrDefault(
                                i => StringHelper.Equals(i.InterfaceGuid.ToString(), guidDevice));
                        if (wlanInterface != null)
                        {
                            internetConnection.NetworkType = "WIRELESS";
                            // The security flag and profile name are read only when the
                            // configuration match produced an IP. An adapter that is not connected
                            // keeps the empty strings.
                            if (!string.IsNullOrEmpty(internetConnection.IP))
                            {
                                if (wlanInterface.CurrentConnection.wlanSecurityAttributes.securityEnabled)
                                    internetConnection.WirelessSecurity = "True";
                                else
                                    internetConnection.WirelessSecurity = "False";
                                internetConnection.WirelessName = wlanInterface.CurrentConnection.profileName;
                            }

                            // Only the first PHY entry is read for the hardware and software radio
                            // switches. An interface that reports no PHY entries leaves both
                            // fields at their default.
                            if (0 < wlanInterface.RadioState.PhyRadioState.Length)
                            {
                                WlanClient.WlanInterface.WlanPhyRadioState radioState =
                                    wlanInterface.RadioState.PhyRadioState[0];
                                internetConnection.HardwareRadioState =
                                    radioState.dot11HardwareRadioState == WlanClient.WlanInterface.Dot11RadioState.On;
                                internetConnection.SoftwareRadioState =
                                    radioState.dot11SoftwareRadioState == WlanClient.WlanInterface.Dot11RadioState.On;
                            }
                        }
                    }

                    //Asigno ProveedorDriver y Version driver
                    try
                    {
                        // Only the first driver row returned is used. If the query throws, both
                        // driver fields are set to empty strings instead.
                        ManagementObjectCollection signedDrivers = this.QuerySignedDrivers(pnpDeviceId);
                        foreach (ManagementObject signedDriver in signedDrivers)
                        {
                            internetConnection.DriverProvider = Util.GetValue(signedDriver["DriverProviderName"]);
                            internetConnection.DriverVersion = Util.GetValue(signedDriver["DriverVersion"]);
                            break;
                        }
                    }
                    catch
                    {
                        internetConnection.DriverProvider = string.Empty;
                        internetConnection.DriverVersion = string.Empty;
                    }
                    finally
                    {
                        // The finally block adds the record whether or not the driver lookup
                        // failed. The registry path is read again for every adapter.
                        internetConnection.AccessConnectionPath = this.GetAccessConnectionPath();
                        internetConnections.Add(internetConnection);
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler.getInstance().Handle(ex);
                }
            }

            if (wlanClient != null)
            {
                // These are Wifi interfaces whose description matches no DeviceName among the
                // records already marked WIRELESS. It catches wireless hardware that the WMI query
                // missed or that matched no GUID.
                List<WlanClient.WlanInterface> wirelessConnections =
                    wlanClient.Interfaces.Where(i => 
                        !internetConnections.Any(r => StringHelper.Equals(r.NetworkType, "WIRELESS") &&
                                                      StringHelper.Equals(r.DeviceName, i.InterfaceDescription)))
                              .ToList();

                foreach (WlanClient.WlanInterface wlanInterface in wirelessConnections)
                {
                    Boolean hardwareRadioState = false;
                    Boolean softwareRadioState = false;

                    // The same first-PHY rule applies here. Both radio flags stay false when the
                    // interface reports no PHY state.
                    if (0 < wlanInterface.RadioState.PhyRadioState.Length)
                    {
                        WlanClient.WlanInterface.WlanRadioState radioState = wlanInterface.RadioState;
                        hardwareRadioState =
                                    radioState.PhyRadioState[0].dot11HardwareRadioState == WlanClient.WlanInterface.Dot11RadioState.On;
                        softwareRadioState =
                            wlanInterface.RadioState.PhyRadioState[0].dot11SoftwareRadioState == WlanClient.WlanInterface.Dot11RadioState.On;
                    }

                    // These entries have no IP, driver or status data. ShowPanel is false and
                    // IsConnectedToInternet is "False", so they only carry the device name and
                    // radio switch states.
                    InternetConnection internetConnection = new InternetConnection
                        {
                            NetworkType = "WIRELESS",
                            ShowPanel = false,
                            IsConnectedToInternet = "False",
                            DeviceName = wlanInterface.InterfaceDescription,
                            HardwareRadioState = hardwareRadioState,
                            SoftwareRadioState = softwareRadioState,
                        };
                    internetConnections.Add(internetConnection);
                }
            }
            return internetConnections;
        }

        /// <summary>
        ///     Obtiene la ruta del Access Connection
        /// </summary>
        /// <returns></returns>
        public string GetAccessConnectionPath()
        {
            // An empty string is returned when the key or its Path value is absent. Otherwise the
            // folder is joined with the executable name, so a Path of C:\Tools gives
            // C:\Tools\Access Connections.exe.
            String strAccessConnection = "";
            using (RegistryKey registry = RegistryClass.GetRegistry(this.KeyWindowsRegistry))
            {
                if (registry != null && registry.GetValue("Path") != null)
                {
                    String valueRegistry = registry.GetValue("Path").ToString();
                    strAccessConnection = Path.Combine(valueRegistry, "Access Connections.exe");
                }
            }
            return strAccessConnection;
        }

        /// <summary>
        ///     Indica si está conectado a internet.
        /// </summary>
        /// <returns></returns>
        public Boolean IsConnectedToInternet()
        {
            // Only the boolean result is used. The connection description flags written to Desc
            // are discarded, and the reserved argument is passed as 0.
            int Desc;
            return InternetGetConnectedState(out Desc, 0);
        }

        /// <summary>
        /// Native import of the wininet connectivity check that IsConnectedToInternet uses.
        /// </summary>
        [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int Description, int ReservedValue);

        /// <summary>
        ///     Query para ver los adaptadores de red
        /// </summary>
        /// <returns></returns>
        public ManagementObjectCollection QueryNetworkAdapters()
        {
            // Adapters with no NetConnectionID are left out, and so is any adapter whose
            // Description contains VPN.
            String queryString =
                @"SELECT * FROM Win32_NetworkAdapter WHERE NetConnectionID IS NOT NULL AND NOT Description LIKE '%VPN%'";

            ManagementObjectSearcher searcher =
                new ManagementObjectSearcher(queryString);

            return searcher.Get();
        }

        /// <summary>
        ///     Query para ver el estado de adaptador de red
        /// </summary>
        /// <returns></returns>
        public ManagementObjectCollection QueryNetworkAdapterConfiguration()
        {
            // Every configuration instance is returned with no filter. The caller picks the right
            // one by ipEnabled and MAC address.
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            return mc.GetInstances();
        }

        /// <summary>
        ///     Query para ver los drivers de la NIC
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public ManagementObjectCollection QuerySignedDrivers(string deviceId)
        {
            // The value is embedded in a WQL string literal, where the backslash is an escape
            // character. Backslashes are therefore doubled and single quotes escaped, so
            // PCI\VEN_8086 becomes PCI\\VEN_8086.
            string query = "SELECT * FROM Win32_PnPSignedDriver WHERE DeviceId = '" +
                           deviceId.Replace("\\", "\\\\").Replace("'", "\\'") +
                           "'";
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", query);
            return searcher.Get();
        }

        #endregion Methods

        /// <summary>
        /// These values follow the Win32_NetworkAdapter NetConnectionStatus codes. Their names
        /// become the Status text, and Connected is compared against the raw code to decide
        /// Internet access.
        /// </summary>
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
            CredentialsRequired = 12,
        }
    }
}
