/*
 * Describes one physical memory module: its location, capacity, type, speed, manufacturer and
 * serial number. A flag return code records which of those fields could not be read.
 */
using System;
using System.Management;
using LORRILIA.Core.Alerts;

namespace LORRILIA.Modules.Checkup.Entity
{
    class PhysicalMemoryInfo
    {

        /// <summary>
        /// Each UNABLE_TO_READ value is its own bit, from 1 up to 64, so failures combine. For
        /// example, an unread capacity and speed give 2 | 16 = 18. INVALID sits alone on bit 31,
        /// above all of them.
        /// </summary>
        [Flags]
        internal enum PhysicalMemoryInfoReturnCode : uint
        {
            SUCCESS = 0,
            UNABLE_TO_READ_BANKLABEL = 1,
            UNABLE_TO_READ_CAPACITY = 2,
            UNABLE_TO_READ_MANUFACTURER = 4,
            UNABLE_TO_READ_MEMORYTYPE = 8,
            UNABLE_TO_READ_SPEED = 16,
            UNABLE_TO_READ_SERIALNUMBER = 32,
            UNABLE_TO_READ_DEVICELOCATOR = 64,
            INVALID = 1u << 31 //2147483648
        }
        #region Constructors
        public PhysicalMemoryInfo()
        {
            // Starts INVALID, so a module that has not been filled in cannot be mistaken for
            // SUCCESS.
            ReturnCode = PhysicalMemoryInfoReturnCode.INVALID;
        }
        #endregion

        #region Public Properties

        public Boolean Onboard
        {
            get;
            set;
        }

        public String BankLabel
        {
            get;
            set;
        }

        /// <summary>
        /// Capacity is kept as a 64-bit integer, separate from MaxCapacity on the next property.
        /// </summary>
        public Int64 Capacity
        {
            get;
            set;
        }

        public Int64 MaxCapacity
        {
            get;
            set;
        }

        public String Manufacturer
        {
            get;
            set;
        }

        public String MemoryType
        {
            get;
            set;
        }

        public Int32 Speed
        {
            get;
            set;
        }

        public String SerialNumber
        {
            get;
            set;
        }

        public String DeviceLocator
        {
            get;
            set;
        }

        public PhysicalMemoryInfoReturnCode ReturnCode
        {
            get;
            set;
        }
        #endregion
    }
}
