/*
 * Summarises system memory: totals, slot limits, slot count, per-module details, an alert, and a
 * return code that starts as INVALID.
 */
using LORRILIA.Core.Alerts;
using System;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class MemoryInfo
    {
        [Flags]
        public enum MemoryInfoReturnCode : uint
        {
            SUCCESS = 0x00,
            DISABLED_BY_ADMINISTRATOR = 0x40000000,
            INVALID = 0x80000000
        }

        #region Constructor
        public MemoryInfo()
        {
            ReturnCode = MemoryInfoReturnCode.INVALID;
        }
        #endregion

        public long totalMachineMemory { get; set; }
        public long maxSlotMemory { get; set; }
        public long maxMemory { get; set; }
        public int numberOfSlots { get; set; }
        /// <summary>
        /// Null until assigned. Each entry carries its own return code.
        /// </summary>
        public System.Collections.Generic.List<PhysicalMemoryInfo> lstPhysicalMemories { get; set; }
        public Alert Alert { get; set; }
        public MemoryInfoReturnCode ReturnCode { get; set; }
    }
}
