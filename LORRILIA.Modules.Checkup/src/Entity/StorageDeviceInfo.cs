/*
 * Describes one storage device: identifying strings, size and free space kept as strings,
 * removable and primary flags, its logical disks, and a flag-based return code that lists the
 * fields that could not be read.
 */
using System;
using System.Collections.Generic;

namespace LORRILIA.Modules.Checkup.Entity
{
    class StorageDeviceInfo
    {
        public StorageDeviceInfo()
        {
            // Starts as INVALID rather than SUCCESS (zero), so a device that was never fully read
            // is reported as invalid.
            this.ReturnCode = StorageDeviceInfoReturnCode.INVALID;
        }

        public string Caption { get; set; }

        public string DeviceID { get; set; }

        public bool Removable { get; set; }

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

        /// <summary>
        /// The flags combine, one for each unreadable field. For example, UNABLE_TO_READ_SIZE |
        /// UNABLE_TO_READ_MODEL is 8 | 128 = 136. Status, Removable, Primary and LogicalDisks have
        /// no bit of their own.
        /// </summary>
        [FlagsAttribute]
        public enum StorageDeviceInfoReturnCode : uint
        {
            SUCCESS = 0u,
            UNABLE_TO_READ_CAPTION = 1u << 0,
            UNABLE_TO_READ_DEVICE_ID = 1u << 1,
            UNABLE_TO_READ_FREE_SPACE = 1u << 2,
            UNABLE_TO_READ_SIZE = 1u << 3,
            UNABLE_TO_READ_SERIAL_NUMBER = 1u << 4,
            UNABLE_TO_READ_FIRMWARE_REVISION = 1u << 5,
            UNABLE_TO_READ_MANUFACTURER = 1u << 6,
            UNABLE_TO_READ_MODEL = 1u << 7,
            DISABLED_BY_ADMINISTRATOR = 1u << 30,
            INVALID = 1u << 31
        }
    }
}
