using System.Collections.Generic;
using System.Linq;
using LORRILIA.Core;
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.Snapshot.StorageDevices
{
    internal class Loader
    {
        public void LoadInformation(List<SnapshotHardDriveInfo> hardDrives, bool isBaseValue = false)
        {
            foreach (StorageDeviceInfo storageDeviceInfo in new StorageDeviceMonitorBusiness().GetInfo().Where(s => !s.Removable))
            {
                SnapshotHardDriveInfo hardDrive = hardDrives.Set("SystemInfoHD", storageDeviceInfo.DeviceID, isBaseValue,
                    "Snapshot_HardDrive_Name", storageDeviceInfo.Caption,
                    "Snapshot_HardDrive_Capacity", Util.ConvertBytesToAppropriateUnit(storageDeviceInfo.Size));
                hardDrive.Partitions = hardDrive.Partitions ?? new List<SnapshotDeviceInfo>();
                foreach (LogicalDiskInfo logicalDisk in storageDeviceInfo.LogicalDisks)
                {
                    SnapshotDeviceInfo partition = hardDrive.Partitions.Set("PARTITION", logicalDisk.DeviceID, isBaseValue,
                        "Snapshot_HardDrive_Name", logicalDisk.Caption,
                        "Snapshot_HardDrive_Capacity", Util.ConvertBytesToAppropriateUnit(logicalDisk.Size));
                    if (!StringHelper.Equals(logicalDisk.FileSystem, "RAW"))
                    {
                        partition.Set(isBaseValue, "Snapshot_HardDrive_VolumeFreeSpace", Util.ConvertBytesToAppropriateUnit(logicalDisk.FreeSpace));
                    }
                }
            }
        }
    }
}
