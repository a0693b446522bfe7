using LORRILIA.Modules.Checkup.Entity;
using LORRILIA.Core.LanguageRes;
using LORRILIA.Core.Entity;
using LORRILIA.Core;
using LORRILIA.Core.GlobalKey;
using System.Collections.Generic;
using LORRILIA.Core.Alerts;
using System.Management;
using System.Windows;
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
