using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LORRILIA.Core;
using LORRILIA.Core.Interfaces;
using LORRILIA.Modules.Checkup;
using LORRILIA.Modules.Checkup.Data;
using LORRILIA.Modules.Checkup.Entity;
using LORRILIA.Tests.Start;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LORRILIA.Tests.Checkup
{
    /// <summary>
    /// The Checkup module's jobs through its ModuleInterface, on a WMI repository, SMBIOS data and debug.xml of
    /// tests/LORRILIA.Tests/Checkup and the shipped SuperIOCodes.xml, in an install root of the test's own.
    /// </summary>
    public class CheckupTests : IDisposable
    {
        private const string APP_PATHS = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";
        private const string UNINSTALL = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
        private const string SIO_LOG = "Evritra-ThinkStation SIO";
        private static readonly string[] VARIABLES = { "LORRILIA_WMI_REPOSITORY", "LORRILIA_SMBIOS_DATA", "LORRILIA_PLA_PATH", "LORRILIA_SYSFS_NET", "MONO_EVENTLOG_TYPE" };

        private static readonly string repository = Install.RepositoryRoot;
        private static readonly string data = Path.Combine(repository, "tests/LORRILIA.Tests/Checkup");
        private readonly string root = Path.Combine(TestEnvironment.Root, "checkup");
        private readonly IDictionary<string, ModuleMethod> methods = new ModuleInterface().GetMethods();

        public CheckupTests()
        {
            Directory.CreateDirectory(Path.Combine(root, "App"));
            File.Copy(Path.Combine(repository, "build/App/fp_smbios.exe"), Path.Combine(root, "App/fp_smbios.exe"), true);
            File.Copy(Path.Combine(repository, "build/App/SuperIOCodes.xml"), Path.Combine(root, "App/SuperIOCodes.xml"), true);
            File.Copy(Path.Combine(data, "debug.xml"), Path.Combine(root, "debug.xml"), true);
            using (RegistryKey appPaths = TestEnvironment.LocalMachineKey(APP_PATHS))
            {
                appPaths.SetValue("Path", root);
            }
            string[] values = { Path.Combine(data, "wmi-repository.json"), Path.Combine(repository, "tests/LORRILIA.Tests/Data/fp_smbios.txt"),
                Path.Combine(root, "pla"), root, "local:" + Path.Combine(root, "eventlog") };
            for (int i = 0; i < VARIABLES.Length; i++)
            {
                Environment.SetEnvironmentVariable(VARIABLES[i], values[i]);
            }
        }

        public void Dispose()
        {
            Array.ForEach(VARIABLES, v => Environment.SetEnvironmentVariable(v, null));
            TestEnvironment.DeleteLocalMachineKey(APP_PATHS);
            Directory.Delete(root, true);
        }

        private JToken Call(string method, string input = "{}")
        {
            string output;
            Assert.True(methods[method](input, out output), output);
            return JToken.Parse(output);
        }

        [Fact]
        public void StorageAlertsOnVolumesWithLittleFreeSpaceOnly()
        {
            JToken disk = Assert.Single(Call("GetStorageDevicesInfo", "{\"resetCache\":true}"));

            Dictionary<string, string> alerts = disk["LogicalDisks"].ToDictionary(d => (string)d["Caption"], d => (string)d.SelectToken("Alert.Type"));
            Assert.Equal("NonCritical", alerts["C:"]);   // 90 % full
            Assert.Null(alerts["D:"]);                   // 50 % full
            Assert.Equal("Critical", alerts["E:"]);      // 95 % full
        }

        [Fact]
        public void MemoryCountsTheInstalledModulesAgainstTheMaximum()
        {
            JToken memory = Call("GetMemoryInfo", "{\"resetCache\":true}");

            Assert.Equal(8L << 30, (long)memory["totalMachineMemory"]);
            Assert.Equal(16L << 30, (long)memory["maxMemory"]);
            Assert.Equal("ChannelA-DIMM0", (string)Assert.Single(memory["lstPhysicalMemories"])["DeviceLocator"]);
        }

        [Fact]
        public void DataCollectorSetIsAddedThenRemoved()
        {
            string set = Path.Combine(root, "pla", "LORRILIA Memory.xml");

            Call("AddDataCollector", "{\"start\":true}");
            Assert.Contains("<Status>plaRunning</Status>", File.ReadAllText(set));

            Call("RemoveDataCollector");
            Assert.False(File.Exists(set));
        }

        [Fact]
        public void NetworkListsTheAdaptersWithTheirConfiguration()
        {
            JToken connection = Assert.Single(Call("GetInternetConnectionsInfo"));   // not the VPN adapter

            Assert.Equal("192.168.1.20", (string)connection["IP"]);
            Assert.Equal("WIRED", (string)connection["NetworkType"]);
            Assert.Equal("Intel", (string)connection["DriverProvider"]);
            Assert.Equal((string)connection["IsConnectedToInternet"], (string)Assert.Single(Call("IsConnectedToInternet"))["IsConnectedToInternet"]);
        }

        [Fact]
        public void MachineDescriptionsComeFromWmiSmbiosAndDebugXml()
        {
            Assert.Equal("Win7", (string)Call("GetMachineInfo", "{\"resetCache\":true}")["OSDescription"]);
            Assert.Equal("20HRCTO1WW", (string)Call("GetSmbiosInfo", "{\"resetCache\":true}")["MTM"]);
            Assert.Equal(new[] { "8", "8" }, Call("GetProcessorsInfo").Select(cpu => (string)cpu["Core"]));
            JToken debug = Call("GetDebugInfo", "{\"resetCache\":true}");
            Assert.False((bool)debug["VerifyFiles"]);
            Assert.Equal(2, (int)debug["TaskServiceFailLevel"]);

            JToken initialValues = Call("GetInitialValuesInfo", "{\"resetCache\":true}");
            Assert.Equal("MJ0DEBUG", (string)initialValues["SerialNumber"]);   // debug.xml's, before SMBIOS's
            Assert.Equal("30BFS07500", (string)initialValues["Product"]);
            Assert.Equal(Environment.Is64BitProcess ? "x64" : "x86", (string)initialValues["Platform"]);
            Assert.True((bool)initialValues["hasSIO"]);
        }

        [Fact]
        public void SoftwareHistoryListsAddedRemovedAndUpdatedPrograms()
        {
            string history = Path.Combine(Util.ProgramDataLORRILIAPath, "SoftwareChange");
            bool hadHistory = Directory.Exists(history);
            SetProgram("7-Zip", "7-Zip", "19.00");
            SetProgram("Old", "Old Tool", "1.0");
            try
            {
                Call("GetProgramSoftwareChangeData");
                SetProgram("7-Zip", "7-Zip", "22.01");
                TestEnvironment.DeleteLocalMachineKey(UNINSTALL + @"\Old");
                SetProgram("New", "New Tool", "2.0");

                HashSet<string> expected = new HashSet<string> { "7-Zip Update", "Old Tool Remove", "New Tool Add" };
                Assert.Subset(Changes(Call("GetProgramSoftwareChangeData")), expected);
                DateTime today = DateTime.Today;
                Assert.Subset(Changes(Call("GetProgramSoftwareChangeDataByDay", "{\"day\":" + today.Day + ",\"month\":" + today.Month + ",\"year\":" + today.Year + "}")), expected);
                Assert.Empty(Call("GetProgramSoftwareChangeDataByMonth", "{\"month\":1,\"year\":2000}"));
            }
            finally
            {
                TestEnvironment.DeleteLocalMachineKey(UNINSTALL);
                if (!hadHistory)
                {
                    Directory.Delete(history, true);
                }
            }
        }

        private static HashSet<string> Changes(JToken rows)
        {
            return new HashSet<string>(rows.Select(row => row["Name"] + " " + row["Command"]));
        }

        private static void SetProgram(string key, string name, string version)
        {
            using (RegistryKey program = TestEnvironment.LocalMachineKey(UNINSTALL + @"\" + key))
            {
                program.SetValue("DisplayName", name);
                program.SetValue("DisplayVersion", version);
                program.SetValue("UninstallString", "uninstall.exe");
            }
        }

        [Fact]
        public void SettingsShowTheValueSetAndAcceptAnUnknownNameUnlessThePolicyDisablesThem()
        {
            string settings = Path.Combine(Util.ProgramDataLORRILIAPath, "settings.xml");
            string original = File.Exists(settings) ? File.ReadAllText(settings) : null;
            Directory.CreateDirectory(Util.ProgramDataLORRILIAPath);
            File.WriteAllText(settings, "<config></config>");
            try
            {
                Call("SetSettingsValue", "{\"key\":\"AlertHDFreeSpace\",\"value\":\"1\"}");
                Assert.True((bool)Call("GetSettingsInfo")["AlertHDFreeSpace"]);

                // An unknown name is written to settings.xml like any other, and no setting shows it.
                Assert.Equal("{}", Call("SetSettingsValue", "{\"key\":\"NoSuchSetting\",\"value\":\"1\"}").ToString());
                Assert.Contains("<NoSuchSetting>1</NoSuchSetting>", File.ReadAllText(settings));

                // The policies are read once per process, so the start runs as a process of its own.
                using (RegistryKey policy = TestEnvironment.LocalMachineKey(@"SOFTWARE\Policies\Evritra\EvritraSolutionCenter\Settings"))
                {
                    policy.SetValue("ShowSettings", 0, RegistryValueKind.DWord);
                }
                Install install = new Install();
                foreach (string method in new[] { "GetSettingsInfo", "SetSettingsValue" })
                {
                    string output, error;
                    Assert.Equal(1, install.Run("Checkup " + method + " {}", out output, out error));
                    Assert.Equal(new JObject { { "Message", "Disabled by administrator" } }, JObject.Parse(output));
                }
            }
            finally
            {
                TestEnvironment.RestoreFile(settings, original);
                TestEnvironment.DeleteLocalMachineKey(@"SOFTWARE\Policies\Evritra");
            }
        }

        private static void WriteSioEvent()
        {
            if (!EventLog.SourceExists("ThinkStationSIOMonitor"))
            {
                EventLog.CreateEventSource("ThinkStationSIOMonitor", SIO_LOG);
            }
            // 2023-06-02 14:45:10 in BCD, then the code "A1B7" in ASCII.
            byte[] raw = { 0x23, 0x06, 0x02, 0x14, 0x45, 0x10, (byte)'A', (byte)'1', (byte)'B', (byte)'7', 0, 0, 0, 0, 0, 0 };
            EventLog.WriteEntry("ThinkStationSIOMonitor", "Super-I/O event", EventLogEntryType.Error, 1, 0, raw);
        }

        [Fact]
        public void SioEventWrittenToTheEventLogIsReadBack()
        {
            WriteSioEvent();

            SIOEvent sioEvent = Assert.Single(new SystemMonitorData().ReadSuperIOEvents());
            Assert.Equal("A1B7", sioEvent.Code);
            Assert.Equal(new DateTime(2023, 6, 2, 14, 45, 10), sioEvent.Timestamp);
        }

        [Fact]
        public void MainAlertsHoldTheSystemMonitorAlertOfAnErrorEvent()
        {
            WriteSioEvent();

            JToken alert = Assert.Single(Call("GetMainAlerts"));   // storage and memory monitors are not valid here
            Assert.Equal("SystemMonitorPerformance", (string)alert["Id"]);
            Assert.Equal("Critical", (string)alert["Type"]);
        }
    }
}
