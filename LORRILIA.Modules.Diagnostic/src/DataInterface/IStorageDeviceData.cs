/*
 * Source of the disks, as Disk objects from DiskPartitionInterface.
 */
using System.Collections.Generic;
using DiskPartitionInterface;

namespace LORRILIA.Modules.Diagnostic.DataInterface
{
    internal interface IStorageDeviceData
    {
        List<Disk> GetDisks();
    }
}
