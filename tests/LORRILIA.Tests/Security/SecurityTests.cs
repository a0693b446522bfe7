using System;
using System.IO;
using LORRILIA.Modules.Security;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LORRILIA.Tests.Security
{
    /// <summary>
    /// The Security module's internet connections, from the start's ModuleInterface: adapters from the WMI
    /// stand-in, Wi-Fi radio states from the NativeWifi stand-in over a fake sysfs folder.
    /// </summary>
    public class SecurityTests
    {
        // The NativeWifi stand-in's GUID of the interface "wlan0" (MD5 of its name).
        private const string WLAN0_GUID = "{825AA170-84C7-A5CC-86EF-4C6BCAA56A30}";
        private const string ACCESS_CONNECTIONS_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Access Connections.exe";

        // Each instance holds every property the code reads, as WMI gives them (null where unset).
        private const string REPOSITORY = @"{ ""root\\CIMV2"": {
  ""Win32_NetworkAdapter"": [
    { ""Name"": ""Intel(R) Ethernet I219-LM"", ""AdapterType"": ""Ethernet 802.3"", ""MACAddress"": ""54:E1:AD:11:22:33"", ""NetConnectionID"": ""Ethernet"",
      ""NetConnectionStatus"": 2, ""Speed"": ""1000000000"", ""DeviceID"": ""1"", ""GUID"": ""{0A1B2C3D-0000-4000-8000-000000000001}"",
      ""PNPDeviceID"": ""PCI\\VEN_8086&DEV_15D7\\3&1&0&FE"", ""Description"": ""Intel(R) Ethernet I219-LM"" },
    { ""Name"": ""wlan0"", ""AdapterType"": ""Ethernet 802.3"", ""MACAddress"": ""DC:71:96:44:55:66"", ""NetConnectionID"": ""Wi-Fi"",
      ""NetConnectionStatus"": 7, ""Speed"": null, ""DeviceID"": ""2"", ""GUID"": """ + WLAN0_GUID + @""",
      ""PNPDeviceID"": ""PCI\\VEN_8086&DEV_9DF0\\3&1&0&A3"", ""Description"": ""Intel(R) Wireless-AC 9560"" },
    { ""Name"": ""AnyConnect"", ""NetConnectionID"": ""VPN"", ""Description"": ""Cisco AnyConnect VPN Adapter"" } ],
  ""Win32_NetworkAdapterConfiguration"": [
    { ""MACAddress"": ""54:e1:ad:11:22:33"", ""IPEnabled"": true, ""IPAddress"": [""192.168.1.23""], ""IPSubnet"": [""255.255.255.0""],
      ""DefaultIPGateway"": [""192.168.1.1""], ""DNSDomain"": null, ""DHCPServer"": ""192.168.1.1"", ""DHCPEnabled"": true } ],
  ""Win32_PnPSignedDriver"": [
    { ""DeviceID"": ""PCI\\VEN_8086&DEV_15D7\\3&1&0&FE"", ""DriverProviderName"": ""Intel"", ""DriverVersion"": ""12.18.9.10"" } ] } }";

        [Fact]
        public void InternetConnectionsListTheAdaptersWithTheirWifiRadioState()
        {
            string repository = Path.Combine(TestEnvironment.Root, "security-wmi.json");
            File.WriteAllText(repository, REPOSITORY);
            Environment.SetEnvironmentVariable("LORRILIA_WMI_REPOSITORY", repository);
            string rfkill = Directory.CreateDirectory(Path.Combine(TestEnvironment.Root, "sysfs", "wlan0", "phy80211", "rfkill0")).FullName;
            File.WriteAllText(Path.Combine(rfkill, "hard"), "0");
            File.WriteAllText(Path.Combine(rfkill, "soft"), "1");
            Environment.SetEnvironmentVariable("LORRILIA_SYSFS_NET", Path.Combine(TestEnvironment.Root, "sysfs"));
            // Access Connections registered without its Path value: the adapters are still listed.
            TestEnvironment.LocalMachineKey(ACCESS_CONNECTIONS_KEY).Dispose();
            var methods = new ModuleInterface().GetMethods();
            string connectionsJson, connectedJson;

            Assert.True(methods["GetInternetConnectionsInfo"]("{}", out connectionsJson), connectionsJson);
            Assert.True(methods["IsConnectedToInternet"]("{}", out connectedJson), connectedJson);

            JArray connections = JArray.Parse(connectionsJson);
            Assert.Equal(2, connections.Count);
            Assert.Equal("Connected", (string)connections[0]["Status"]);
            Assert.Equal("WIRED", (string)connections[0]["NetworkType"]);
            Assert.Equal("192.168.1.23", (string)connections[0]["IP"]);
            Assert.Equal("12.18.9.10", (string)connections[0]["DriverVersion"]);
            Assert.Equal("", (string)connections[0]["AccessConnectionPath"]);
            Assert.Equal("WIRELESS", (string)connections[1]["NetworkType"]);
            Assert.True((bool)connections[1]["HardwareRadioState"]);
            Assert.False((bool)connections[1]["SoftwareRadioState"]);
            Assert.Equal("False", (string)connections[1]["IsConnectedToInternet"]);   // media disconnected
            Assert.Equal((string)connections[0]["IsConnectedToInternet"], (string)JArray.Parse(connectedJson)[0]["IsConnectedToInternet"]);
            TestEnvironment.DeleteLocalMachineKey(ACCESS_CONNECTIONS_KEY);
        }
    }
}
