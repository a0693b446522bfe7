using System.Collections.Generic;
using DiskPartitionInterface;

namespace LORRILIA.Modules.SystemInformation.DataInterface
{
    internal interface IStorageDeviceData
    {
        List<Disk> GetDisks();
    }
}
