/*
 * One physical storage device with its logical disks and a flags return code. The code records
 * which fields could not be read, and the constructor sets it to INVALID until a reader sets it.
 */
using System;
using System.Collections.Generic;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class StorageDeviceInfo
    {
        #region Constructors
        public StorageDeviceInfo()
        {
            ReturnCode = StorageDeviceInfoReturnCode.INVALID;
        }
        #endregion
        #region Properties
        public string Caption { get; set; }
        public string DeviceID { get; set; }
        public bool Removable { get; set; }
        /// <summary>
        /// FreeSpace and Size are strings here, while LogicalDiskInfo holds the same ideas as
        /// longs. Parse them before doing any arithmetic.
        /// </summary>
        public string FreeSpace { get; set; }
        public string Size { get; set; }
        public string Status { get; set; }
        public string SerialNumber { get; set; }
        public string FirmwareRevision { get; set; }
        public string Manufacturer { get; set; }
        public string Model { get; set; }
        public bool Primary { get; set; }
        public List<LogicalDiskInfo> LogicalDisks { get; set; }
        public StorageDeviceInfoReturnCode ReturnCode { get; set; }
        #endregion
        #region Enums
        /// <summary>
        /// Each UNABLE_TO_READ value is one of bits 0 to 7, so failures combine. A missing serial
        /// number and model give 16 | 128 = 144, and HasFlag detects each part.
        /// </summary>
        [Flags]
        public enum StorageDeviceInfoReturnCode : UInt32
        {
            SUCCESS = 0,
            UNABLE_TO_READ_CAPTION = 1 << 0,
            UNABLE_TO_READ_DEVICE_ID = 1 << 1,
            UNABLE_TO_READ_FREE_SPACE = 1 << 2,
            UNABLE_TO_READ_SIZE = 1 << 3,
            UNABLE_TO_READ_SERIAL_NUMBER = 1 << 4,
            UNABLE_TO_READ_FIRMWARE_REVISION = 1 << 5,
            UNABLE_TO_READ_MANUFACTURER = 1 << 6,
            UNABLE_TO_READ_MODEL = 1 << 7,

            DISABLED_BY_ADMINISTRATOR = 1 << 30,
            INVALID = 1u << 31,
        }
        #endregion
    }
}
