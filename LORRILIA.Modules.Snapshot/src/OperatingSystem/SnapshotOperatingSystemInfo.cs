/*
 * Device snapshot record that adds two nested device records: Windows update info and system
 * restore point info.
 */
using System;

namespace LORRILIA.Modules.Snapshot.OperatingSystem
{
    public class SnapshotOperatingSystemInfo : SnapshotDeviceInfo
    {
        public SnapshotDeviceInfo WindowsUpdateInfo { get; set; }
        public SnapshotDeviceInfo SystemRestorePointInfo { get; set; }
    }
}
