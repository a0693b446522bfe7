/*
 * Description of one storage device, with its logical disks and a flag-style return code. Free
 * space and size are kept as strings, not numbers. The constructor sets ReturnCode to INVALID, so
 * a device that is never filled in stays marked invalid.
 */
using System;
using System.Collections.Generic;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    internal class StorageDeviceInfo
    {
        /// <summary>
        /// Each read failure uses its own low bit, so several can be combined. For example, a
        /// device whose serial number and model could not be read gets 0x10 | 0x80 = 0x90. Bits 30
        /// and 31 mark administrator disable and invalid, and SUCCESS is the value with no bits
        /// set.
        /// </summary>
        [Flags]
        public enum StorageDeviceInfoReturnCode : uint
        {
            SUCCESS = 0x00000000,
            UNABLE_TO_READ_CAPTION = 0x00000001,
            UNABLE_TO_READ_DEVICE_ID = 0x00000002,
            UNABLE_TO_READ_FREE_SPACE = 0x00000004,
            UNABLE_TO_READ_SIZE = 0x00000008,
            UNABLE_TO_READ_SERIAL_NUMBER = 0x00000010,
            UNABLE_TO_READ_FIRMWARE_REVISION = 0x00000020,
            UNABLE_TO_READ_MANUFACTURER = 0x00000040,
            UNABLE_TO_READ_MODEL = 0x00000080,
            DISABLED_BY_ADMINISTRATOR = 0x40000000,
            INVALID = 0x80000000
        }

        public StorageDeviceInfo()
        {
            ReturnCode = StorageDeviceInfoReturnCode.INVALID;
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
    }

}
