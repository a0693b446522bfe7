/*
 * Summarises the machine's memory: the total, slot count and capacity limits, a list of
 * PhysicalMemoryInfo modules, an optional Alert and a flag return code. The constructor sets
 * ReturnCode to INVALID, so an instance reports INVALID until a caller assigns a result.
 */
using System;
using System.Collections.Generic;
using System.Management;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.Checkup.Entity
{
    class MemoryInfo
    {
        /// <summary>
        /// Uses the same layout as the other return-code enums: zero for success and the high bits
        /// 30 and 31 for the two error states.
        /// </summary>
        [Flags]
        public enum MemoryInfoReturnCode : uint
        {
            SUCCESS = 0,
            DISABLED_BY_ADMINISTRATOR = 1 << 30, //1073741824
            INVALID = 1u << 31 //2147483648
        }

        #region Constructors
        public MemoryInfo()
        {
            ReturnCode = MemoryInfoReturnCode.INVALID;
        }
        #endregion

        #region Public Properties
        public Int64 totalMachineMemory
        {
            get;
            set;
        }

        public Int64 maxSlotMemory
        {
            get;
            set;
        }

        public Int64 maxMemory
        {
            get;
            set;
        }

        public Int32 numberOfSlots
        {
            get;
            set;
        }

        /// <summary>
        /// Starts null, since the constructor sets only ReturnCode.
        /// </summary>
        public List<PhysicalMemoryInfo> lstPhysicalMemories
        {
            get;
            set;
        }

        public Alert Alert
        {
            get;
            set;
        }

        public MemoryInfoReturnCode ReturnCode
        {
            get;
            set;
        }
        #endregion
    }
}
