/*
 * Hard-drive snapshot that adds a list of partitions, each itself a SnapshotDeviceInfo with its
 * own properties.
 */
using System.Collections.Generic;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class SnapshotHardDriveInfo : SnapshotDeviceInfo
    {
        public List<SnapshotDeviceInfo> Partitions { get; set; }
    }
}
