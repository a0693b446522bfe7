/*
 * Names single bits of a long battery status word as a [Flags] enum; every member other than None
 * is one distinct bit, so several can be combined with | and tested with &.
 */
using System;
using System.Linq;

namespace LORRILIA.Modules.SystemInformation.Entity.Attribute
{
    /// <summary>
    /// Ennum that represent values from bit ada PLA_E_M9B_BATTERY_STATUS
    /// </summary>
    [Flags]
    public enum EM9BateryStatusEnum:long
    {
        /// <summary>
        /// Zero means no bit is set, and HasFlag(None) is true for any value.
        /// </summary>
        None = 0x0L,
        Primary_Battery_Status_Bad = 0x0008L,
        Primary_Battery_Status_Illegal = 0x0080L,
        Primary_Battery_Status_Exhaustion = 0x0100L,
        Secondary_Battery_Status_Bad = 0x0010L,
        Secondary_Battery_Status_Illegal = 0x0400L,
        Secondary_Battery_Status_Exhaustion = 0x2000L,
        Dual_Battery_Support = 0x4000L
    }
}
