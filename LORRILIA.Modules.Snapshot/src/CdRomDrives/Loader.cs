using System.Collections.Generic;

namespace LORRILIA.Modules.Snapshot.CdRomDrives
{
    internal class Loader
    {
        public void LoadInformation(List<SnapshotDeviceInfo> cdRomDrives, bool isBaseValue = false)
        {
            cdRomDrives.Load("CdRomDrive", CdRomDrive.GetDiskDrive(), row => row["Identification"] + "|" + row["DriveLetter"], isBaseValue);
        }
    }
}
