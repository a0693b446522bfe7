/*
 * Records the result of reading one device: its id, name, description and status text, an optional
 * alert, and a flags return code. The constructor sets that code to INVALID, so an instance no
 * reader has filled never looks like SUCCESS (0).
 */
using LORRILIA.Core.Alerts;
using System;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class DeviceManagerInfo
    {
        #region Constructors
        public DeviceManagerInfo()
        {
            ReturnCode = DeviceManagerReturnCode.INVALID;
        }
        #endregion
        #region Properties
        public Alert Alert { get; set; }
        public string DeviceId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Status { get; set; }
        public DeviceManagerReturnCode ReturnCode { get; set; }
        #endregion
        #region Enums
        /// <summary>
        /// Each failure owns one bit, so several can be combined with |. For example,
        /// UNABLE_TO_READ_DEVICE_ID | UNABLE_TO_READ_DEVICE_STATUS is 1 + 4 = 5, and HasFlag finds
        /// each part.
        /// </summary>
        [Flags]
        public enum DeviceManagerReturnCode : UInt32
        {
            SUCCESS = 0,
            UNABLE_TO_READ_DEVICE_ID = 1 << 0,
            UNABLE_TO_READ_DEVICE_NAME = 1 << 1,
            UNABLE_TO_READ_DEVICE_STATUS = 1 << 2,
            DISABLED_BY_ADMINISTRATOR = 1 << 30,
            /// <summary>
            /// The u suffix is required here: 1 &lt;&lt; 31 as a signed int is negative and cannot
            /// be a member of a uint enum.
            /// </summary>
            INVALID = 1u << 31,
        }
        #endregion
    }
}
