using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using LORRILIA.Core;
using LORRILIA.Modules.SystemInformation;
using LORRILIA.Modules.SystemInformation.Business;
using LORRILIA.Tests.Start;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LORRILIA.Tests.SystemInformation
{
    /// <summary>
    /// The SystemInformation module's jobs through its ModuleInterface, over a copy of the install (build/) that the
    /// registry names as LORRILIA's location, the WMI repository, SMBIOS data of this folder and the shipped SIO codes.
    /// </summary>
    public class SystemInformationTests : IDisposable
    {
        private const string APP_PATHS = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths";
        private const string SETTINGS = "<config><DefaultStatusPath /><AlertWarrantyPerformance>1</AlertWarrantyPerformance>{0}</config>";
        private static readonly string Data = Path.Combine(Install.RepositoryRoot, "tests", "LORRILIA.Tests", "SystemInformation");
        private static readonly Install install = new Install();
        private static readonly string[] SharedFiles = { "settings.xml", "alerts.xml", "SIOLog.txt" };
        private static readonly string[] Variables = { "LORRILIA_WMI_REPOSITORY", "LORRILIA_SMBIOS_DATA", "LORRILIA_SIO_DATA", "LORRILIA_PLA_PATH", "LORRILIA_TASKS_PATH", "MONO_EVENTLOG_TYPE" };

        // This test's own folder: the files it keeps aside, its event log store, data collector sets and tasks.
        private readonly string root = Path.Combine(TestEnvironment.Root, "sysinfo-" + Guid.NewGuid().ToString("N"));
        private Process webServices;

        // The files the module shares with the machine (ProgramData) are kept aside and put back afterwards.
        public SystemInformationTests()
        {
            using (RegistryKey lorrilia = TestEnvironment.LocalMachineKey(APP_PATHS + @"\LORRILIA.exe"))
            {
                lorrilia.SetValue("Path", install.Root);
            }
            Environment.SetEnvironmentVariable("LORRILIA_WMI_REPOSITORY", Path.Combine(Data, "wmi.json"));
            Environment.SetEnvironmentVariable("LORRILIA_SMBIOS_DATA", Path.Combine(Data, "..", "Data", "fp_smbios.txt"));
            Environment.SetEnvironmentVariable("LORRILIA_PLA_PATH", Path.Combine(root, "pla"));
            Environment.SetEnvironmentVariable("LORRILIA_TASKS_PATH", Path.Combine(root, "tasks"));
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(root, "eventlog"));
            CacheManager.Current.Clear();
            Directory.CreateDirectory(root);
            foreach (string file in SharedFiles.Where(f => File.Exists(Path.Combine(Util.ProgramDataLORRILIAPath, f))))
            {
                File.Move(Path.Combine(Util.ProgramDataLORRILIAPath, file), Path.Combine(root, file));
            }
            WriteSettings("");
        }

        public void Dispose()
        {
            webServices?.Kill();
            foreach (string file in SharedFiles)
            {
                File.Delete(Path.Combine(Util.ProgramDataLORRILIAPath, file));
                if (File.Exists(Path.Combine(root, file)))
                {
                    File.Move(Path.Combine(root, file), Path.Combine(Util.ProgramDataLORRILIAPath, file));
                }
            }
            TestEnvironment.DeleteLocalMachineKey(@"SOFTWARE\Evritra");
            TestEnvironment.DeleteLocalMachineKey(@"SOFTWARE\Microsoft");
            TestEnvironment.DeleteLocalMachineKey(@"SOFTWARE\Policies");
            foreach (string variable in Variables)
            {
                Environment.SetEnvironmentVariable(variable, null);
            }
        }

        [Fact]
        public void StorageDevicesOfTwoDisksWithTheFreeSpaceAlertOfEachVolume()
        {
            JArray devices = (JArray)Call("GetStorageDevicesInfo");

            Assert.Equal(new[] { "Samsung MZVLB512HAJQ", "WDC WD10SPZX-08Z10" }, devices.Select(d => (string)d["Caption"]));
            // Serials of even and odd length show as WMI gives them.
            Assert.Equal(new[] { "WDZ4RK9Q", "ZX9-1234567" }, devices.Select(d => (string)d["SerialNumber"]));
            JToken[] volumes = devices.SelectMany(d => d["LogicalDisks"]).ToArray();
            Assert.Equal(new[] { "SYSTEM", "C:", "D:", "E:" }, volumes.Select(v => (string)v["Caption"]));
            // At most 9.5 % free is critical, at most 15 % is not; a special partition (EFI) gets no alert.
            Assert.Equal(new[] { null, "Critical", "NonCritical", null }, volumes.Select(v => (string)v["Alert"].SelectToken("Type")));
            Assert.Equal("HDFreeSpace", (string)volumes[1]["Alert"]["Category"]);
        }

        [Fact]
        public void MemoryFromSmbiosAndWmiAndItsDataCollector()
        {
            JToken memory = Call("GetMemoryInfo");
            Assert.Equal(8192L << 20, (long)memory["totalMachineMemory"]);
            Assert.Equal(16L << 30, (long)memory["maxSlotMemory"]);

            string collector = Path.Combine(root, "pla", "LORRILIA Memory.xml");
            Call("AddDataCollector", "{\"start\":true}");
            Assert.Contains("Running", File.ReadAllText(collector));
            Call("RemoveDataCollector");
            Assert.False(File.Exists(collector));
        }

        [Fact]
        public void BatteryIsNotDeterminedWithoutPowerManagerAndReadFromWmiWithIt()
        {
            JToken battery = ((JArray)Call("GetBatteryInfo")).Single();
            Assert.False((bool)battery["BatterySoftwareInstalled"]);
            Assert.Equal("BatterySoftwareNotInstalled", (string)battery["Alert"]["Description"]);

            SetLocalMachineValue(APP_PATHS + @"\PWMUI.EXE", "Path", @"C:\Program Files\ThinkPad\Utilities");
            battery = ((JArray)Call("GetBatteryInfo", "{\"resetCache\":true}")).Single();
            Assert.Equal("45N10011", (string)battery["ID"]);
            Assert.Equal(87, (int)battery["RemainingPercent"]);
            Assert.Equal(49870, (int)battery["FullChargeCapacity"]);
            Assert.Equal(312, (int)battery["CycleCount"]);
            // Win32_Battery's status "Degraded" is a fair battery.
            Assert.Equal("BatteryConditionValueFair", (string)battery["Alert"]["Description"]);
        }

        [Fact]
        public void BackupFromTheRegistryAndOneKeyRecoveryStatusFile()
        {
            Environment.SetEnvironmentVariable("LORRILIA_SMBIOS_DATA", Path.Combine(Data, "fp_smbios_idea.txt"));
            SetLocalMachineValue(@"SOFTWARE\Evritra\OneKey App\OneKey Recovery", "InstallPath", @"C:\Program Files\OneKey Recovery");
            long lastSuccess = DateTime.Now.AddDays(-75).ToFileTimeUtc();
            SetLocalMachineValue(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsBackup\Status", "LastSuccess", lastSuccess);
            string currentDirectory = Environment.CurrentDirectory;
            // The program reads C:\ProgramData\OneKey Recovery\SSStatus.ini, a relative file name here.
            Environment.CurrentDirectory = root;
            File.WriteAllText(@"C:\ProgramData\OneKey Recovery\SSStatus.ini", "[System backup & recovery]\r\nV_time=" + DateTime.Now.AddDays(-40).ToString("MM/dd/yyyy HH:mm:ss") + "\r\n");
            try
            {
                JToken backup = Call("GetBackupInfo");

                Assert.Equal(@"C:\Program Files\OneKey Recovery/OneKey Recovery.exe", (string)backup["oneKeyPath"]);
                Assert.Equal(DateTime.Now.AddDays(-40).ToString("MM/dd/yyyy"), ((string)backup["rnrLastBackup"]).Substring(0, 10));
                Assert.Equal(DateTime.Now.AddDays(-75).ToString("MM/dd/yyyy"), ((string)backup["winLastBackup"]).Substring(0, 10));
                // The newest backup (OneKey's) is 40 days old.
                Assert.Equal("BackupNoCritical30", (string)backup["Alert"]["Description"]);
                Assert.Equal("false", (string)Call("RunOKR")["Result"]);

                // Outside UTC the last Windows backup shows at the machine's local time.
                Environment.SetEnvironmentVariable("TZ", "America/New_York");
                DateTime newYork = TimeZoneInfo.ConvertTimeFromUtc(DateTime.FromFileTimeUtc(lastSuccess), TimeZoneInfo.FindSystemTimeZoneById("America/New_York"));
                Assert.Equal(newYork.ToString("MM/dd/yyyy HH:mm:ss"), (string)Start("GetBackupInfo")["winLastBackup"]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", null);
                Environment.CurrentDirectory = currentDirectory;
            }
        }

        [Fact]
        public void SoftwareUpdatesFromTheRegistry()
        {
            SetLocalMachineValue(@"Software\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update", "AUOptions", 4);
            SetLocalMachineValue(@"Software\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\Results\Install", "LastSuccessTime", DateTime.Now.AddDays(-40).ToString("yyyy-MM-dd HH:mm:ss"));

            JToken updates = Call("GetSoftwareUpdatesInfo");

            Assert.Equal("true", (string)updates["winAutoDownloadUpdates"]);
            Assert.Equal("false", (string)updates["tvsuInstalled"]);
            Assert.Equal(new[] { "SoftwareUpdate30days_WU", "SoftwareUpdateNotInstaledTVSU" }, updates["Alerts"].Select(a => (string)a["Description"]));
        }

        [Fact]
        public void DeviceManagerListsTheDevicesInErrorButVpnAdapters()
        {
            JArray devices = (JArray)Call("GetDeviceManagerInfo");

            Assert.Equal(new[] { "PCI Simple Communications Controller", "Intel Wireless Bluetooth" }, devices.Select(d => (string)d["Name"]));
            Assert.Equal(new[] { "DeviceManagerNotInstalled", "DeviceManagerDisabled" }, devices.Select(d => (string)d["Status"]));
        }

        [Fact]
        public void ProductRegistrationDateFromTheRegistrationService()
        {
            webServices = install.StartWebServices(Path.Combine(Data, "webservices.xml"));

            JToken registration = Call("GetProductRegistrationInfo");

            Assert.Equal("05/10/2023 00:00:00", (string)registration["RegistrationDate"]);
            Assert.Null((object)registration["Alert"].SelectToken("Id"));
            Assert.False((bool)registration["isMetroAppInstalled"]);

            using (RegistryKey metro = Registry.ClassesRoot.CreateSubKey("evritra-metro-support"))
            {
                metro.SetValue("", "URL:evritra-metro-support");
            }
            try
            {
                Assert.True((bool)Call("GetProductRegistrationInfo")["isMetroAppInstalled"]);
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKeyTree("evritra-metro-support", false);
            }
        }

        [Fact]
        public void WarrantyOfAKnownSerialNumberAndOfAnUnknownOne()
        {
            webServices = install.StartWebServices(Path.Combine(Data, "webservices.xml"));

            JToken warranty = Call("GetWarrantyInfo");
            Assert.Equal("01/31/2035 00:00:00", (string)warranty["wed"]);
            Assert.Equal("1 year depot", (string)warranty["type"]);
            Assert.Contains("<WarrantyWED>01/31/2035 00:00:00</WarrantyWED>", File.ReadAllText(Path.Combine(Util.ProgramDataLORRILIAPath, "settings.xml")));

            WriteSettings("");
            File.WriteAllText(Path.Combine(root, "unknown.txt"), File.ReadAllText(Path.Combine(Data, "..", "Data", "fp_smbios.txt")).Replace("PC0TEST1", "PC0NOPE1"));
            Environment.SetEnvironmentVariable("LORRILIA_SMBIOS_DATA", Path.Combine(root, "unknown.txt"));
            CacheManager.Current.Clear();
            warranty = Call("GetWarrantyInfo", "{\"isRefresh\":true}");
            Assert.Equal("NotAvailable", (string)warranty["statusCode"]);
            Assert.Equal("WarrantyAlertNotFound", (string)warranty["Alert"]["Description"]);
        }

        // The policy table (SystemMonitor/ShowSystemMonitor) is read once per process: the start runs as a process of its own.
        [Fact]
        public void SystemMonitorEventsAreReadThenMarkedAsRead()
        {
            Environment.SetEnvironmentVariable("LORRILIA_SIO_DATA", Path.Combine(Install.RepositoryRoot, "stubs", "ThinkStationSIOMonitor", "sio-events.txt"));

            JToken monitor = Start("GetSystemMonitorInfo");
            Assert.Equal(new[] { "sio_bios_updated", "sio_fan_failure" }, monitor["Messages"].Select(m => (string)m["Description"]));
            Assert.Equal("Critical", (string)monitor["Alert"]["Type"]);

            Start("MarkEventAsRead");
            monitor = Start("GetSystemMonitorInfo");
            Assert.True(monitor["Messages"].All(m => (bool)m["WasRead"]));
            Assert.Equal(JTokenType.Null, monitor["Alert"].Type);
        }

        [Fact]
        public void SettingsAreWrittenAndReadBack()
        {
            Call("SetSettingsValue", "{\"key\":\"BackupOther\",\"value\":\"1\"}");

            Assert.True((bool)Call("GetSettingsInfo")["BackupOther"]);
        }

        [Fact]
        public void UserSettingsWithoutWpfHaveNoHighContrast()
        {
            JToken settings = Call("GetUserSettingsInfo");

            Assert.False((bool)settings["HighContrast"]);
            Assert.Contains((float)settings["DPI"], new[] { 96f, 120f, 144f, 192f });
        }

        [Fact]
        public void StatusListFromTheStatusFileTheRegistryNames()
        {
            string statusFile = Path.Combine(root, "status.xml");
            File.WriteAllText(statusFile, "<items><item id=\"hardDriveScreen\" label=\"Storage devices\" status=\"Critical\" /></items>");
            SetLocalMachineValue(APP_PATHS + @"\LSC.exe", "xmlStatusPath2", statusFile);

            JToken status = ((JArray)Call("GetStatusInfo")).Single();

            Assert.Equal("hardDriveScreen", (string)status["Id"]);
            Assert.Equal("Critical", (string)status["Status"]);
        }

        [Fact]
        public void MainAlertsAreWrittenToTheAlertsFileAndShownUntilPutOff()
        {
            WriteSettings("<WarrantyWED>" + DateTime.Now.AddDays(20).ToString("MM/dd/yyyy") + " 00:00:00</WarrantyWED><WarrantyWEDLastServerAcessDate>" + DateTime.Now.ToString("MM/dd/yyyy HH:mm:ss") + "</WarrantyWEDLastServerAcessDate><WarrantySDFDesc>1 year depot</WarrantySDFDesc>");
            string alerts = Path.Combine(Util.ProgramDataLORRILIAPath, "alerts.xml");

            JToken warranty = ((JArray)Call("GetMainAlerts")).Single(a => (string)a["Id"] == "WarrantyPerformance");

            Assert.Equal("WarrantyBoxExpires,20", (string)warranty["Description"]);
            Assert.Contains("<description>WarrantyBoxExpires,20</description>", File.ReadAllText(alerts));
            // With nothing changed, the next starts (which read alerts.xml once) give it again; put off for five days
            // (remindMeType 2), it is held back.
            Assert.Contains("WarrantyPerformance", Start("GetMainAlerts").Select(a => (string)a["Id"]));
            Assert.Contains("WarrantyPerformance", Start("GetMainAlerts").Select(a => (string)a["Id"]));
            File.WriteAllText(alerts, File.ReadAllText(alerts).Replace("<remindMeType>-1</remindMeType>", "<remindMeType>2</remindMeType>"));
            Assert.DoesNotContain("WarrantyPerformance", Start("GetMainAlerts").Select(a => (string)a["Id"]));
        }

        // The policy table is read once per process, so the start runs as a process of its own.
        [Fact]
        public void WarrantyIsDisabledByThePolicy()
        {
            SetLocalMachineValue(@"SOFTWARE\Policies\Evritra\EvritraSolutionCenter\Footer", "ShowWarranty", 0);

            Assert.Equal(new JObject { { "Message", "Disabled by administrator" } }, Start("GetWarrantyInfo", 1));
        }

        private static JToken Call(string method, string inputJson = "{}")
        {
            string output;
            Assert.True(new ModuleInterface().GetMethods()[method](inputJson, out output), output);
            return JToken.Parse(output);
        }

        private static JToken Start(string method, int exitCode = 0)
        {
            string output, error;
            Assert.Equal(exitCode, install.Run("SystemInformation " + method + " {}", out output, out error));
            return JToken.Parse(output);
        }

        private static void SetLocalMachineValue(string key, string name, object value)
        {
            using (RegistryKey registryKey = TestEnvironment.LocalMachineKey(key))
            {
                registryKey.SetValue(name, value);
            }
        }

        private static void WriteSettings(string values)
        {
            Directory.CreateDirectory(Util.ProgramDataLORRILIAPath);
            File.WriteAllText(Path.Combine(Util.ProgramDataLORRILIAPath, "settings.xml"), string.Format(SETTINGS, values));
        }
    }
}
