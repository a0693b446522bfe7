/*
 * Supplies the disk list by creating a new DiskInterface on each call and returning its result,
 * with no filtering or caching of its own.
 */
using LORRILIA.Modules.Checkup.Entity;
using LORRILIA.Core;
using System.Collections.Generic;
using LORRILIA.Core.Alerts;
using System.Management;
using DiskPartitionInterface;
using Microsoft.Win32;
using LORRILIA.Modules.Checkup.DataInterface;

namespace LORRILIA.Modules.Checkup.Data
{
    class StorageDeviceData : IStorageDeviceData
    {
        #region Methods
        public List<Disk> GetDisks()
        {
            DiskInterface wDiskInterface = new DiskInterface();
            return wDiskInterface.GetDisks();
        }
        #endregion
    }
}
