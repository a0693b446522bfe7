using System.Collections.Generic;

namespace LORRILIA.Modules.Snapshot
{
    internal class SnapshotHardDriveInfo : SnapshotDeviceInfo
    {
        public List<SnapshotDeviceInfo> Partitions { get; set; }
    }
}
