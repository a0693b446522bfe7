/*
 * Describes one logical volume: its identifiers, file system, size and free space, the owning
 * disk's id in Dsk_DeviceID, a boot-volume flag and an optional Alert.
 */
using LORRILIA.Core.Alerts;
using System;

namespace LORRILIA.Modules.Checkup.Entity
{
    class LogicalDiskInfo
    {
        #region Public Properties
        public String Caption
        {
            get;
            set;
        }

        public String DeviceID
        {
            get;
            set;
        }

        public String FileSystem
        {
            get;
            set;
        }

        public Int64 FreeSpace
        {
            get;
            set;
        }

        public Int64 Size
        {
            get;
            set;
        }

        public String VolumeName
        {
            get;
            set;
        }

        public String Dsk_DeviceID
        {
            get;
            set;
        }
        /// <summary>
        /// Derived on every read rather than stored. For example, Size 500 and FreeSpace 120 give
        /// 380. If FreeSpace exceeds Size, the result is negative.
        /// </summary>
        public Int64 UsedSpace
        {
            get
            {
                return Size - FreeSpace;
            }
            set
            {
            }
        }

        public Boolean BootVolume
        {
            get;
            set;
        }
        public Alert Alert
        {
            get;
            set;
        }
        #endregion
    }
}
