using System;
using System.IO;
using System.Linq;
using LORRILIA.Modules.Snapshot;
using LORRILIA.Tests.Start;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LORRILIA.Tests.Snapshot
{
    /// <summary>
    /// The Snapshot module through its ModuleInterface, on a WMI repository of two keyboards, a virtual machine's board and sound card and the logged-on user
    /// (Snapshot/wmi-repository.json) and the test run's registry. Each test gives the user an app-data folder of its own.
    /// </summary>
    public class SnapshotTests
    {
        private const string UNINSTALL = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
        private const string POLICY = @"SOFTWARE\Policies\Evritra\EvritraSolutionCenter\Snapshot";
        private static readonly string AdminSnapshot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evritra", "LORRILIA", "Snapshot");
        private readonly string repository = Path.Combine(TestEnvironment.Root, "snapshot-wmi.json");
        private readonly string appData = Path.Combine(TestEnvironment.Root, "appdata-" + Guid.NewGuid().ToString("N"));

        public SnapshotTests()
        {
            File.Copy(Path.Combine(Install.RepositoryRoot, "tests", "LORRILIA.Tests", "Snapshot", "wmi-repository.json"), repository, true);
            Environment.SetEnvironmentVariable("LORRILIA_WMI_REPOSITORY", repository);
            using (RegistryKey folders = Registry.Users.CreateSubKey(@"S-1-5-21-1001\Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders"))
            {
                folders.SetValue("AppData", appData);
            }
        }

        [Fact]
        public void UpdateBaselineUserWritesTheBaselineThatACategoryComparesWith()
        {
            Run("UpdateBaselineUser");
            Assert.True(File.Exists(Path.Combine(appData, "Evritra", "LORRILIA", "Snapshot", "baseline.json")));

            JObject snapshot = Run("LoadKeyboardsInfo");
            Assert.Null(snapshot["Printers"].ToObject<object>());
            Assert.Equal(2, snapshot["Keyboards"].Count());
            JToken name = Property(snapshot["Keyboards"][1], "Name");
            Assert.Equal("Standard PS/2 Keyboard", (string)name["BaseValue"]);
            Assert.Equal("10.0.19041.1 06-21-2006", (string)Property(snapshot["Keyboards"][1], "DriverVersion")["BaseValue"]);
            Assert.All(snapshot["Keyboards"].SelectMany(k => k["Properties"]), p => Assert.False((bool)p["IsDifferent"]));

            // A value changed after the baseline shows as different.
            File.WriteAllText(repository, File.ReadAllText(repository).Replace("Standard PS/2 Keyboard", "Evritra Compact Keyboard"));
            name = Property(Run("LoadKeyboardsInfo")["Keyboards"][1], "Name");
            Assert.Equal("Standard PS/2 Keyboard", (string)name["BaseValue"]);
            Assert.Equal("Evritra Compact Keyboard", (string)name["CurrentValue"]);
            Assert.True((bool)name["IsDifferent"]);
        }

        // The administrator's baseline is made when absent, and a user without a baseline of their own starts from it.
        [Fact]
        public void TheAdminBaselineIsMadeWhenAbsentAndAUserStartsFromIt()
        {
            string baseline = Path.Combine(AdminSnapshot, "baseline.json");
            string original = File.Exists(baseline) ? File.ReadAllText(baseline) : null;
            if (original != null)
            {
                File.Delete(baseline);
            }
            try
            {
                Run("AssertBaselineFileAdminExists");
                Assert.True(File.Exists(baseline));

                File.WriteAllText(repository, File.ReadAllText(repository).Replace("Standard PS/2 Keyboard", "Evritra Compact Keyboard"));
                Run("AssertBaselineFileUserExists");
                Assert.Equal("Standard PS/2 Keyboard", (string)Property(Run("LoadKeyboardsInfo")["Keyboards"][1], "Name")["BaseValue"]);
            }
            finally
            {
                TestEnvironment.RestoreFile(baseline, original);
            }
        }

        [Fact]
        public void AProgramInstalledAfterTheBaselineShowsAsNew()
        {
            AddProgram("{7C1F}", "Contoso Tools", "2.1.0");
            try
            {
                Run("UpdateBaselineUser");
                AddProgram("VLC", "VLC media player", "3.0.20");

                JToken[] programs = Run("LoadInstalledProgramsInfo")["Programs"].ToArray();
                Assert.Equal(new[] { "Contoso Tools", "VLC media player" }, programs.Select(p => (string)p["DeviceId"]));
                Assert.False((bool)Property(programs[0], "Snapshot_InstalledPrograms_Version")["IsDifferent"]);
                JToken version = Property(programs[1], "Snapshot_InstalledPrograms_Version");
                Assert.Equal("", (string)version["BaseValue"]);
                Assert.Equal("3.0.20", (string)version["CurrentValue"]);
            }
            finally
            {
                TestEnvironment.DeleteLocalMachineKey(UNINSTALL + "{7C1F}");
                TestEnvironment.DeleteLocalMachineKey(UNINSTALL + "VLC");
            }
        }

        // A virtual machine's BIOS gives no release date, and its sound driver no date: both are still listed.
        [Fact]
        public void AMotherboardAndASoundCardWithoutDatesAreListed()
        {
            Run("UpdateBaselineUser");
            JToken board = Assert.Single(Run("LoadMotherboardInfo")["Motherboard"]);
            Assert.Equal("", (string)Property(board, "Snapshot_Motherboard_BIOSReleaseDate")["CurrentValue"]);
            JToken sound = Assert.Single(Run("LoadSoundCardsInfo")["SoundCards"]);
            Assert.Equal("6.0.1.8", (string)Property(sound, "Snapshot_Soundcard_DriverVersion")["CurrentValue"]);
        }

        // The policies are read once per process (ValidationHelper), so the start runs as a process of its own.
        [Fact]
        public void ASnapshotDisabledByTheAdministratorAnswersSo()
        {
            using (RegistryKey snapshot = TestEnvironment.LocalMachineKey(POLICY))
            {
                snapshot.SetValue("ShowSnapshot", 0, RegistryValueKind.DWord);
            }
            try
            {
                string output, error;
                Assert.Equal(1, new Install().Run("Snapshot LoadKeyboardsInfo {}", out output, out error));
                Assert.Equal(new JObject { { "Message", "Disabled by administrator" } }, JObject.Parse(output));
            }
            finally
            {
                TestEnvironment.DeleteLocalMachineKey(POLICY);
            }
        }

        private static JObject Run(string method)
        {
            string output;
            Assert.True(new ModuleInterface().GetMethods()[method]("{}", out output), output);
            return JObject.Parse(output);
        }

        private static JToken Property(JToken device, string name)
        {
            return device["Properties"].Single(p => (string)p["PropertyName"] == name);
        }

        private static void AddProgram(string key, string name, string version)
        {
            using (RegistryKey program = TestEnvironment.LocalMachineKey(UNINSTALL + key))
            {
                program.SetValue("DisplayName", name);
                program.SetValue("DisplayVersion", version);
                program.SetValue("UninstallString", "uninstall.exe");
            }
        }
    }
}
