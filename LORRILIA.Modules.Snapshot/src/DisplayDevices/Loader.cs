using System.Collections.Generic;

namespace LORRILIA.Modules.Snapshot.DisplayDevices
{
    internal class Loader
    {
        public void LoadInformation(List<SnapshotDeviceInfo> displays, bool isBaseValue = false)
        {
            displays.Load("Display", Display.GetDisplays(), row => row["ID"], isBaseValue);
        }
    }
}
