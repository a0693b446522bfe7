using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using LORRILIA.Modules.Diagnostic;
using LORRILIA.Modules.Diagnostic.Business;
using LORRILIA.Tests.Start;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LORRILIA.Tests.Diagnostic
{
    /// <summary>
    /// The Diagnostic module's methods, each on an install copy (found through App Paths\LORRILIA.exe) and the
    /// WMI repository, SMBIOS data and settings.xml of this folder.
    /// </summary>
    public class DiagnosticTests : IDisposable
    {
        private const string APP_PATHS = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";
        private static readonly string Data = Path.Combine(Install.RepositoryRoot, "tests", "LORRILIA.Tests", "Diagnostic");
        private static readonly string ProgramData = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evritra");
        private static readonly string Settings = Path.Combine(ProgramData, "LORRILIA", "settings.xml");
        private static readonly string[] Variables = { "LORRILIA_WMI_REPOSITORY", "LORRILIA_SMBIOS_DATA", "LORRILIA_SIO_DATA", "LORRILIA_PREDICTIVE_DATA", "LORRILIA_PLA_PATH", "MONO_EVENTLOG_TYPE" };

        private readonly Install install = new Install();
        private readonly string[] variables = Variables.Select(Environment.GetEnvironmentVariable).ToArray();
        private readonly string settings = File.Exists(Settings) ? File.ReadAllText(Settings) : null;
        private Process webServices;

        public DiagnosticTests()
        {
            using (RegistryKey lorrilia = TestEnvironment.LocalMachineKey(APP_PATHS + @"\LORRILIA.exe"))
            {
                lorrilia.SetValue("Path", install.Root);
            }
            Environment.SetEnvironmentVariable("LORRILIA_WMI_REPOSITORY", Path.Combine(Data, "wmi.json"));
            Environment.SetEnvironmentVariable("LORRILIA_SMBIOS_DATA", Path.Combine(Data, "smbios.txt"));
            Environment.SetEnvironmentVariable("LORRILIA_PLA_PATH", Path.Combine(install.Root, "pla"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(install.Root, "eventlog"));
            WriteSettings("");
            // Each test starts as a new process would: no cached information.
            CacheManager.Current.Clear();
            CacheManager.Current.IsResetingCache = false;
        }

        public void Dispose()
        {
            webServices?.Kill();
            TestEnvironment.DeleteLocalMachineKey(APP_PATHS);
            for (int i = 0; i < Variables.Length; i++)
            {
                Environment.SetEnvironmentVariable(Variables[i], variables[i]);
            }
            File.Delete(Path.Combine(ProgramData, "LORRILIA", "SIOLog.txt"));
            File.Delete(Path.Combine(ProgramData, "ldiag", "predictive.log"));
            File.Delete(Path.Combine(ProgramData, "ldiag", "predictive_data.log"));
            TestEnvironment.RestoreFile(Settings, settings);
        }

        [Fact]
        public void GetDeviceManagerInfoListsTheDevicesInError()
        {
            JArray devices = (JArray)Call("GetDeviceManagerInfo");

            Assert.Equal(new[] { "Realtek PCIe Card Reader", "Base System Device" }, devices.Select(d => (string)d["Name"]));
            Assert.Equal(new[] { "DeviceManagerDisabled", "DeviceManagerNotInstalled" }, devices.Select(d => (string)d["Status"]));
            Assert.Equal(0, (int)devices[0]["ReturnCode"]);
        }

        // The policy table is cached once per process (ValidationHelper), so the system monitor runs the start as a process.
        [Fact]
        public void SystemMonitorShowsTheSuperIOEventsUntilTheyAreMarkedRead()
        {
            Environment.SetEnvironmentVariable("LORRILIA_SIO_DATA", Path.Combine(Install.RepositoryRoot, "stubs", "ThinkStationSIOMonitor", "sio-events.txt"));

            JToken info = Start("GetSystemMonitorInfo");
            Assert.Equal(new[] { "0C01", "A1B2" }, info["Messages"].Select(m => (string)m["Code"]));
            Assert.Equal(new[] { "02/03/2024 08:05:59", "01/15/2024 10:30:00" }, info["Messages"].Select(m => (string)m["Time"]));
            Assert.All(info["Messages"], m => Assert.False((bool)m["WasRead"]));
            Assert.Equal("Critical", (string)info["Alert"]["Type"]);

            Start("MarkEventAsRead");

            info = Start("GetSystemMonitorInfo");
            Assert.All(info["Messages"], m => Assert.True((bool)m["WasRead"]));
            Assert.Equal(JTokenType.Null, info["Alert"].Type);
        }

        [Fact]
        public void SystemMonitorAndWarrantyAreDisabledByTheirPolicies()
        {
            using (RegistryKey policy = TestEnvironment.LocalMachineKey(@"SOFTWARE\Policies\Evritra\EvritraSolutionCenter\SystemMonitor"))
            {
                policy.SetValue("ShowSystemMonitor", 0, RegistryValueKind.DWord);
            }
            using (RegistryKey policy = TestEnvironment.LocalMachineKey(@"SOFTWARE\Policies\Evritra\EvritraSolutionCenter\Footer"))
            {
                policy.SetValue("ShowWarranty", 0, RegistryValueKind.DWord);
            }
            try
            {
                foreach (string method in new[] { "GetSystemMonitorInfo", "GetWarrantyInfo" })
                {
                    string output, error;
                    Assert.Equal(1, install.Run("Diagnostic " + method + " {}", out output, out error));
                    Assert.Equal(new JObject { { "Message", "Disabled by administrator" } }, JObject.Parse(output));
                }
            }
            finally
            {
                TestEnvironment.DeleteLocalMachineKey(@"SOFTWARE\Policies\Evritra");
            }
        }

        [Fact]
        public void GetPredictiveInfoReadsTheLogsOfTheDiagnosticsTool()
        {
            webServices = install.StartWebServices(Path.Combine(Data, "webservices.xml"));
            Environment.SetEnvironmentVariable("LORRILIA_PREDICTIVE_DATA", Path.Combine(Data, "predictive-devices.json"));
            WriteSettings("<PredictiveMonitoring>1</PredictiveMonitoring>");

            JObject info = (JObject)Call("GetPredictiveInfo");

            Assert.True((bool)info["ShowPredictiveScreen"]);
            Assert.True((bool)info["UpdatedInfo"]);
            JToken device = Assert.Single(info["Devices"]);
            Assert.Equal("WD-WCC6Y1234567", (string)device["UDI"]);
            Assert.Equal("Reallocated Sectors Count=36/140", (string)device["FailedAttributes"]);
            Assert.Equal("PredictivePerformance", (string)device["Alert"]["Category"]);
        }

        [Fact]
        public void GetStorageDevicesInfoListsThePartitionsAndTheFreeSpaceAlert()
        {
            JToken disk = Assert.Single(Call("GetStorageDevicesInfo"));

            Assert.Equal(new[] { "EFI_System_Partition", "Microsoft_Reserved_Partition", "C:", "StorageDevices_UnallocatedSpace" },
                disk["LogicalDisks"].Select(l => (string)l["Caption"]));
            Assert.Equal("AlertHDSpaceMsg2_NonCritical", (string)disk["LogicalDisks"][2]["Alert"]["Description"]);
        }

        [Fact]
        public void MemoryInfoAndItsDataCollector()
        {
            string collector = Path.Combine(install.Root, "pla", "LORRILIA Memory.xml");

            Call("AddDataCollector", "{\"start\":true}");
            Assert.Contains("<Status>plaRunning</Status>", File.ReadAllText(collector));

            JObject memory = (JObject)Call("GetMemoryInfo");
            Assert.Equal(2, (int)memory["numberOfSlots"]);
            Assert.Equal(8589934592L, (long)Assert.Single(memory["lstPhysicalMemories"])["Capacity"]);
            Assert.Equal(34359738368L, (long)memory["maxMemory"]);

            Call("RemoveDataCollector");
            Assert.False(File.Exists(collector));
        }

        [Fact]
        public void GetBatteryInfoReadsEachBatteryFromWmiWhenPowerManagerIsInstalled()
        {
            using (RegistryKey powerManager = TestEnvironment.LocalMachineKey(APP_PATHS + @"\PWMUI.EXE"))
            {
                powerManager.SetValue("Path", @"C:\Program Files\ThinkPad\Power Manager");
            }

            JArray batteries = (JArray)Call("GetBatteryInfo");

            Assert.Equal(new[] { "01AV4301", "01AV4512" }, batteries.Select(b => (string)b["ID"]));
            Assert.Equal(new[] { 87, 40 }, batteries.Select(b => (int)b["RemainingPercent"]));
            Assert.Equal(new[] { 120, 433 }, batteries.Select(b => (int)b["CycleCount"]));
            Assert.Equal(new[] { -9800, 15000 }, batteries.Select(b => (int)b["Wattage"]));
            Assert.All(batteries, b => Assert.Equal("BatteryNotDetermined", (string)b["Alert"]["Description"]));
        }

        [Fact]
        public void GetWarrantyInfoAnswersFromTheCacheWithTheExpiryAlert()
        {
            WriteCachedWarranty(20);

            JObject warranty = (JObject)Call("GetWarrantyInfo");

            Assert.True((bool)warranty["cached"]);
            Assert.Equal(20, (int)warranty["daysLeft"]);
            Assert.Equal("WarrantyBoxExpires,20", (string)warranty["Alert"]["Description"]);
            Assert.Equal("Critical", (string)warranty["Alert"]["Type"]);
        }

        [Fact]
        public void GetStatusInfoCreatesTheStatusListOfTheValidScreens()
        {
            string statusFile = Path.Combine(install.Root, "status.xml");
            WriteSettings("<AlertProductRegistrationPerformance>1</AlertProductRegistrationPerformance><DefaultStatusPath>" + statusFile + "</DefaultStatusPath>");

            JArray status = (JArray)Call("GetStatusInfo");

            Assert.Equal(new[] { "hardwareCheckScreen", "productRegistrationScreen" }, status.Select(s => (string)s["Id"]));
            Assert.Equal(new[] { "Hardware scan", "Product registration" }, status.Select(s => (string)s["Label"]));
            Assert.True(File.Exists(statusFile));
        }

        [Fact]
        public void GetMainAlertsGivesTheAlertsOfTheValidBusinessesOnly()
        {
            WriteCachedWarranty(45);

            JToken alert = Assert.Single(Call("GetMainAlerts"));

            Assert.Equal("WarrantyPerformance", (string)alert["Id"]);
            Assert.Equal("NonCritical", (string)alert["Type"]);
        }

        [Fact]
        public void AMalformedArgumentIsAnError()
        {
            string output;
            Assert.False(new ModuleInterface().GetMethods()["GetBatteryInfo"]("{\"resetCache\":\"soon\"}", out output));
            Assert.NotNull((string)JObject.Parse(output)["Message"]);
        }

        private static JToken Call(string method, string input = "{}")
        {
            string output;
            Assert.True(new ModuleInterface().GetMethods()[method](input, out output), output);
            return JToken.Parse(output);
        }

        private JToken Start(string method)
        {
            string output, error;
            Assert.Equal(0, install.Run("Diagnostic " + method + " {}", out output, out error));
            return JToken.Parse(output);
        }

        private static void WriteSettings(string values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Settings));
            File.WriteAllText(Settings, "<config><AlertWarrantyPerformance>1</AlertWarrantyPerformance>" + values + "</config>");
        }

        private static void WriteCachedWarranty(int daysLeft)
        {
            WriteSettings("<WarrantyWED>" + DateTime.Today.AddDays(daysLeft).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "</WarrantyWED>"
                + "<WarrantyWEDLastServerAcessDate>01/02/2025 10:00:00</WarrantyWEDLastServerAcessDate><WarrantySDFDesc>3 year onsite</WarrantySDFDesc>");
        }
    }
}
