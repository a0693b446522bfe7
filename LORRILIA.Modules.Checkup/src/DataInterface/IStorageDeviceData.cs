/*
 * Declares one read that lists Disk objects from DiskPartitionInterface.
 */
using DiskPartitionInterface;
using System.Collections.Generic;

namespace LORRILIA.Modules.Checkup.DataInterface
{
    interface IStorageDeviceData
    {
        List<Disk> GetDisks();
    }
}
