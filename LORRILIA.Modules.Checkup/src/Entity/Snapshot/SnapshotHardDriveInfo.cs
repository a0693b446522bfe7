/*
 * Extends a snapshot device with a list of partitions, each of which is itself a
 * SnapshotDeviceInfo with its own properties.
 */
using System.Collections.Generic;

namespace LORRILIA.Modules.Checkup.Entity.Snapshot
{
    class SnapshotHardDriveInfo : SnapshotDeviceInfo
    {
        public List<SnapshotDeviceInfo> Partitions { get; set; }
    }
}
