/*
 * Describes one installed memory module, with a return code that flags each field that could not
 * be read.
 */
using System;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class PhysicalMemoryInfo
    {
        /// <summary>
        /// One bit for each unreadable field, from 0x01 to 0x40, with INVALID in the top bit and no
        /// DISABLED_BY_ADMINISTRATOR value. For example, an unreadable capacity and speed give 0x02
        /// | 0x10 = 0x12.
        /// </summary>
        [Flags]
        public enum PhysicalMemoryInfoReturnCode : uint
        {
            SUCCESS = 0x00,
            UNABLE_TO_READ_BANKLABEL = 0x01,
            UNABLE_TO_READ_CAPACITY = 0x02,
            UNABLE_TO_READ_MANUFACTURER = 0x04,
            UNABLE_TO_READ_MEMORYTYPE = 0x08,
            UNABLE_TO_READ_SPEED = 0x10,
            UNABLE_TO_READ_SERIALNUMBER = 0x20,
            UNABLE_TO_READ_DEVICELOCATOR = 0x40,
            INVALID = 0x80000000
        }

        #region Constructor
        /// <summary>
        /// Starts as INVALID. The numeric fields stay zero and the strings stay null until set.
        /// </summary>
        public PhysicalMemoryInfo()
        {
            this.ReturnCode = PhysicalMemoryInfoReturnCode.INVALID;
        }
        #endregion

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
    }
}
