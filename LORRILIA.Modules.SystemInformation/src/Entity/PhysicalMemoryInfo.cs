/*
 * Details of one memory module, paired with a flags return code that records which of its fields
 * could not be read. The constructor sets that code to INVALID, so an unfilled record never reads
 * as SUCCESS.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class PhysicalMemoryInfo
    {
        #region Constructors
        public PhysicalMemoryInfo()
        {
            ReturnCode = PhysicalMemoryInfoReturnCode.INVALID;
        }
        #endregion

        #region Properties
        public bool Onboard { get; set; }
        public string BankLabel { get; set; }
        public long Capacity { get; set; }
        public long MaxCapacity { get; set; }
        public string Manufacturer { get; set; }
        public string MemoryType { get; set; }
        public int Speed { get; set; }
        public string SerialNumber { get; set; }
        public string DeviceLocator { get; set; }
        public PhysicalMemoryInfoReturnCode ReturnCode { get; set; }
        #endregion

        #region Enumerators
        /// <summary>
        /// Each UNABLE_TO_READ value owns one low bit, so several failures combine. A missing speed
        /// and serial number give 16 | 32 = 48, and HasFlag(UNABLE_TO_READ_SPEED) on 48 is true.
        /// There is no DISABLED_BY_ADMINISTRATOR bit in this enum.
        /// </summary>
        [Flags]
        public enum PhysicalMemoryInfoReturnCode : uint
        {
            SUCCESS = 0,
            UNABLE_TO_READ_BANKLABEL = 1 << 0,
            UNABLE_TO_READ_CAPACITY = 1 << 1,
            UNABLE_TO_READ_MANUFACTURER = 1 << 2,
            UNABLE_TO_READ_MEMORYTYPE = 1 << 3,
            UNABLE_TO_READ_SPEED = 1 << 4,
            UNABLE_TO_READ_SERIALNUMBER = 1 << 5,
            UNABLE_TO_READ_DEVICELOCATOR = 1 << 6,
            /// <summary>
            /// The u suffix is needed because 1 &lt;&lt; 31 as an int is negative and is not a
            /// valid uint member.
            /// </summary>
            INVALID = 1u << 31,
        }
        #endregion
    }
}
