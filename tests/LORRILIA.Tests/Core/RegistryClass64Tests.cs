using LORRILIA.Core.Security;
using Microsoft.Win32;
using Xunit;

namespace LORRILIA.Tests.Core
{
    public class RegistryClass64Tests
    {
        private const string APP_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";

        [Fact]
        public void ReadsTheValueThatTheRegistryWroteAndNullForAnAbsentKey()
        {
            using (RegistryKey appPath = TestEnvironment.LocalMachineKey(APP_PATH))
            {
                appPath.SetValue("Path", "/opt/Evritra & Co/LORRILIA");
            }
            try
            {
                Assert.Equal("/opt/Evritra & Co/LORRILIA", RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, APP_PATH, "Path"));
                Assert.Null(RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, APP_PATH + @"\Absent", "Path"));
            }
            finally
            {
                TestEnvironment.DeleteLocalMachineKey(APP_PATH);
            }
        }
    }
}
