using System;

namespace LORRILIA.Modules.SystemInformation.Enumeration
{
    /// <summary>
    /// Enum for system battery charge status.
    /// </summary>
    enum BatteryChargeStatusEnum : UInt32
    {
        NoActivity = 0x0000,
        Charging = 0x0001,
        Discharging = 0x0002,
        /// <summary>
        /// 0xFFFF is 65535, not UInt32.MaxValue, so 0xFFFFFFFF does not match.
        /// </summary>
        StatusError = 0xFFFF
    }
}
