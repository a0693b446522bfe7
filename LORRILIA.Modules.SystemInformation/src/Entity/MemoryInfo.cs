/*
 * Summary of installed memory: total, per-slot and maximum sizes, a slot count, a list of
 * PhysicalMemoryInfo records, an optional alert and a return code. The constructor sets the code
 * to INVALID until a reader sets it.
 */
using LORRILIA.Core.Alerts;
using System;
using System.Collections.Generic;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class MemoryInfo
    {
        #region Constructors
        public MemoryInfo()
        {
            ReturnCode = MemoryInfoReturnCode.INVALID;
        }
        #endregion
        #region Properties
        public long totalMachineMemory { get; set; }
        public long maxSlotMemory { get; set; }
        public long maxMemory { get; set; }
        public int numberOfSlots { get; set; }
        public List<PhysicalMemoryInfo> lstPhysicalMemories { get; set; }
        public Alert Alert { get; set; }
        public MemoryInfoReturnCode ReturnCode { get; set; }
        #endregion
        #region Enums
        /// <summary>
        /// There are no per-field read failures here, unlike PhysicalMemoryInfo. Besides SUCCESS
        /// (0), only DISABLED_BY_ADMINISTRATOR (bit 30) and INVALID (bit 31) can be set.
        /// </summary>
        [Flags]
        public enum MemoryInfoReturnCode : UInt32
        {
            SUCCESS = 0,
            DISABLED_BY_ADMINISTRATOR = 1 << 30,
            INVALID = 1u << 31,
        }
        #endregion
    }
}
