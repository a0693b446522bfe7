using System;
using System.IO;
using LORRILIA.Core.SystemInfo.Smbios;
using Microsoft.Win32;
using Xunit;

namespace LORRILIA.Tests.Core
{
    public class SmbiosTests
    {
        private const string APP_PATHS = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";

        [Fact]
        public void SmbiosInfoReadsProductAndSerialNumberFromFpSmbios()
        {
            // tests/LORRILIA.Tests/bin/Debug -> the repository, whose build/ holds App/fp_smbios.exe.
            string repository = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(SmbiosTests).Assembly.Location), "../../../.."));
            using (RegistryKey appPaths = TestEnvironment.LocalMachineKey(APP_PATHS))
            {
                appPaths.SetValue("Path", Path.Combine(repository, "build"));
            }
            Environment.SetEnvironmentVariable("LORRILIA_SMBIOS_DATA", Path.Combine(repository, "tests/LORRILIA.Tests/Data/fp_smbios.txt"));
            try
            {
                FPSMBiosInfo smbios = new SmbiosInfo().Load();

                Assert.Equal("20HRCTO1WW", smbios.MTM);
                Assert.Equal("PC0TEST1", smbios.SN);
                Assert.Equal(8192L << 20, Assert.Single(smbios.MemoryDevices).Size);
            }
            finally
            {
                Environment.SetEnvironmentVariable("LORRILIA_SMBIOS_DATA", null);
                TestEnvironment.DeleteLocalMachineKey(APP_PATHS);
            }
        }
    }
}
