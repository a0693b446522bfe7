/*
 * Reports one device as the device manager shows it, with an alert and a flag-style return code
 * that starts as INVALID.
 */
using LORRILIA.Core.Alerts;
using System;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class DeviceManagerInfo
    {
        /// <summary>
        /// One low bit for each field that could not be read, so the failures combine. For example,
        /// an unreadable id and status give 0x01 | 0x04 = 0x05.
        /// </summary>
        [Flags]
        public enum DeviceManagerReturnCode : uint
        {
            SUCCESS = 0x00,
            UNABLE_TO_READ_DEVICE_ID = 0x01,
            UNABLE_TO_READ_DEVICE_NAME = 0x02,
            UNABLE_TO_READ_DEVICE_STATUS = 0x04,
            DISABLED_BY_ADMINISTRATOR = 0x40000000,
            INVALID = 0x80000000
        }

        #region Constructor
        public DeviceManagerInfo()
        {
            this.ReturnCode = DeviceManagerReturnCode.INVALID;
        }
        #endregion

        public Alert Alert { get; set; }
        public string DeviceId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public DeviceManagerReturnCode ReturnCode { get; set; }
    }
}
