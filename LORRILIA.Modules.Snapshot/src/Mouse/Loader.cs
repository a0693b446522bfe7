using System.Collections.Generic;

namespace LORRILIA.Modules.Snapshot.Mouse
{
    internal class Loader
    {
        public void LoadInformation(List<SnapshotDeviceInfo> mouseDevices, bool isBaseValue = false)
        {
            mouseDevices.Load("Mouse", Mouse.GetMouse(), row => row["DeviceId"], isBaseValue);
        }
    }
}
