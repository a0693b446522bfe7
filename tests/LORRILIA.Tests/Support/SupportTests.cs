using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LORRILIA.Tests.Start;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LORRILIA.Tests.Support
{
    /// <summary>
    /// The Support module, each call run from the start as a process (the module caches what it reads), on an install
    /// whose lorriliaUrls.xml points at the web-services stand-in, started here on a free port with its example data:
    /// serial PF0ABCDE (stubs/FpSmbios/smbios.txt) has a warranty and a registration date, PC0TEST1
    /// (tests/LORRILIA.Tests/Data/fp_smbios.txt) neither. The machine must have a default route (wininet's
    /// connected state), else the module does not ask the services.
    /// </summary>
    public class SupportTests : IDisposable
    {
        private const string POLICIES = @"SOFTWARE\Policies\Evritra\EvritraSolutionCenter";
        private const string REPOSITORY = @"{ ""root\\CIMV2"": { ""Win32_ComputerSystemProduct"": [ { ""Name"": ""20L5CTO1WW"" } ] },
  ""root\\WMI"": { ""NuvHsiInterface"": [] } }";
        private const string SETTINGS = "<config><AlertWarrantyPerformance>1</AlertWarrantyPerformance>"
            + "<AlertProductRegistrationPerformance>1</AlertProductRegistrationPerformance></config>";

        private static readonly string Settings = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evritra", "LORRILIA", "settings.xml");
        private static readonly string SioLog = Path.Combine(Path.GetDirectoryName(Settings), "SIOLog.txt");
        private readonly string settings = File.Exists(Settings) ? File.ReadAllText(Settings) : null;
        private readonly string sioLog = File.Exists(SioLog) ? File.ReadAllText(SioLog) : null;
        private static readonly string Stubs = Path.Combine(Install.RepositoryRoot, "stubs");
        private static readonly string UnknownSerial = Path.Combine(Install.RepositoryRoot, "tests", "LORRILIA.Tests", "Data", "fp_smbios.txt");

        private readonly Install install = new Install();
        private readonly Process webServices;

        public SupportTests()
        {
            webServices = install.StartWebServices(Path.Combine(Stubs, "WebServices", "webservices-data.xml"));

            string repository = Path.Combine(install.Root, "wmi-repository.json");
            File.WriteAllText(repository, REPOSITORY);
            Environment.SetEnvironmentVariable("LORRILIA_WMI_REPOSITORY", repository);
            Environment.SetEnvironmentVariable("LORRILIA_SMBIOS_DATA", Path.Combine(Stubs, "FpSmbios", "smbios.txt"));
            Environment.SetEnvironmentVariable("LORRILIA_SIO_DATA", Path.Combine(Stubs, "ThinkStationSIOMonitor", "sio-events.txt"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(install.Root, "eventlog"));
            Directory.CreateDirectory(Path.GetDirectoryName(Settings));
            File.WriteAllText(Settings, SETTINGS);
        }

        public void Dispose()
        {
            webServices.Kill();
            webServices.Dispose();
            TestEnvironment.RestoreFile(Settings, settings);
            TestEnvironment.RestoreFile(SioLog, sioLog);
            TestEnvironment.DeleteLocalMachineKey(POLICIES);
            Environment.SetEnvironmentVariable("LORRILIA_SMBIOS_DATA", null);
            Environment.SetEnvironmentVariable("LORRILIA_SIO_DATA", null);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", null);
        }

        [Fact]
        public void WarrantyComesFromTheServiceForAKnownSerialNumberAndIsNotAvailableForAnUnknownOne()
        {
            JToken known = Run("GetWarrantyInfo", "{}");
            Assert.Equal("PF0ABCDE", (string)known["serial"]);
            Assert.Equal("01/31/2027 00:00:00", (string)known["wed"]);
            Assert.Equal("3 year onsite", (string)known["type"]);
            Assert.Equal(0, (int)known["ReturnCode"]);
            Assert.Contains("<WarrantyWED>01/31/2027 00:00:00</WarrantyWED>", File.ReadAllText(Settings));

            File.WriteAllText(Settings, SETTINGS);
            Environment.SetEnvironmentVariable("LORRILIA_SMBIOS_DATA", UnknownSerial);
            JToken unknown = Run("GetWarrantyInfo", "{}");
            Assert.Equal("NotAvailable", (string)unknown["statusCode"]);
            Assert.Equal("WarrantyAlertNotFound", (string)unknown["Alert"]["Description"]);
        }

        [Fact]
        public void ProductRegistrationDateComesFromTheServiceAndIsKeptInTheSettings()
        {
            JToken registration = Run("GetProductRegistrationInfo", "{}");
            Assert.Equal("05/10/2023 00:00:00", (string)registration["RegistrationDate"]);
            Assert.False((bool)registration["Cached"]);
            Assert.True((bool)Run("GetProductRegistrationInfo", "{}")["Cached"]);
        }

        [Fact]
        public void SystemMonitorListsTheSuperIoEventsUntilTheyAreMarkedRead()
        {
            JToken info = Run("GetSystemMonitorInfo", "{}");
            Assert.Equal(new[] { "0C01", "A1B2" }, info["Messages"].Select(message => (string)message["Code"]));
            Assert.Equal("sio_fan_failure", (string)info["Messages"][1]["Description"]);
            Assert.Equal("Critical", (string)info["Alert"]["Type"]);

            Run("MarkEventAsRead", "{}");
            info = Run("GetSystemMonitorInfo", "{}");
            Assert.All(info["Messages"], message => Assert.True((bool)message["WasRead"]));
            Assert.Equal(JTokenType.Null, info["Alert"].Type);
        }

        [Fact]
        public void SettingsInfoReadsWhatSetSettingsValueWroteUnlessThePolicyDisablesThem()
        {
            Run("SetSettingsValue", "{\"key\":\"AlertWarrantyPerformance\",\"value\":\"0\"}");
            Assert.False((bool)Run("GetSettingsInfo", "{}")["AlertWarrantyPerformance"]);

            using (RegistryKey settings = TestEnvironment.LocalMachineKey(POLICIES + @"\Settings"))
            {
                settings.SetValue("ShowSettings", 0, RegistryValueKind.DWord);
            }
            Assert.Equal("Disabled by administrator", (string)Run("GetSettingsInfo", "{}", 1)["Message"]);
            Assert.Equal("Disabled by administrator", (string)Run("SetSettingsValue", "{\"key\":\"AlertWarrantyPerformance\",\"value\":\"1\"}", 1)["Message"]);
            Assert.Contains("<AlertWarrantyPerformance>0</AlertWarrantyPerformance>", File.ReadAllText(Settings));
        }

        [Fact]
        public void MainAlertsAreThoseOfTheValidBusinessesThatThePoliciesAllow()
        {
            Environment.SetEnvironmentVariable("LORRILIA_SMBIOS_DATA", UnknownSerial);
            Assert.Equal(new[] { "WarrantyPerformance", "ProductRegistrationPerformance", "SystemMonitorPerformance" },
                Run("GetMainAlerts", "{}").Select(alert => (string)alert["Id"]));

            using (RegistryKey footer = TestEnvironment.LocalMachineKey(POLICIES + @"\Footer"))
            {
                footer.SetValue("ShowWarranty", 0, RegistryValueKind.DWord);
            }
            Assert.Equal(new[] { "ProductRegistrationPerformance", "SystemMonitorPerformance" },
                Run("GetMainAlerts", "{}").Select(alert => (string)alert["Id"]));
            Assert.Equal("Disabled by administrator", (string)Run("GetWarrantyInfo", "{}", 1)["Message"]);
        }

        private JToken Run(string method, string input, int exitCode = 0)
        {
            string output, error;
            Assert.Equal(exitCode, install.Run("Support " + method + " \"" + input.Replace("\"", "\\\"") + "\"", out output, out error));
            return JToken.Parse(output);
        }
    }
}
