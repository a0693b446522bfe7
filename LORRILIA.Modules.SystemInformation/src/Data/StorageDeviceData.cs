/*
 * Returns the disk list from a new DiskInterface instance on every call, with nothing cached
 * between calls.
 */
using System.Collections.Generic;
using DiskPartitionInterface;
using LORRILIA.Modules.SystemInformation.DataInterface;

namespace LORRILIA.Modules.SystemInformation.Data
{
    class StorageDeviceData : IStorageDeviceData
    {
        public List<Disk> GetDisks()
        {
            return new DiskInterface().GetDisks();
        }
    }
}
