using System.Collections.Generic;
using DiskPartitionInterface;
using LORRILIA.Modules.Diagnostic.DataInterface;

namespace LORRILIA.Modules.Diagnostic.Data
{
    class StorageDeviceData : IStorageDeviceData
    {
        public List<Disk> GetDisks()
        {
            return new DiskInterface().GetDisks();
        }
    }
}
