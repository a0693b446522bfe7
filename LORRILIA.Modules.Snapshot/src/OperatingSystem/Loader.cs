using System.Collections.Generic;

namespace LORRILIA.Modules.Snapshot.OperatingSystem
{
    internal class Loader
    {
        public void LoadInformation(List<SnapshotOperatingSystemInfo> operatingSystems, bool isBaseValue = false)
        {
            foreach (Dictionary<string, string> os in WindowsInformation.GetOperatingSystems())
            {
                SnapshotOperatingSystemInfo system = operatingSystems.Set("SystemInfoOperatingSystem", os["Name"], isBaseValue, os.Pairs());
                system.WindowsUpdateInfo = system.WindowsUpdateInfo ?? new SnapshotDeviceInfo { DeviceId = "WindowsUpdate", DeviceTypeName = "WindowsUpdate" };
                system.WindowsUpdateInfo.Set(isBaseValue, WindowsInformation.GetWindowsUpdate().Pairs());
                system.SystemRestorePointInfo = system.SystemRestorePointInfo ?? new SnapshotDeviceInfo { DeviceId = "SystemRestore", DeviceTypeName = "SystemRestore" };
                system.SystemRestorePointInfo.Set(isBaseValue, WindowsInformation.GetSystemRestorePoints().Pairs());
            }
        }
    }
}
