using System;

namespace LORRILIA.Modules.Diagnostic.Enumeration
{
    /// <summary>
    /// Enum for available battery status.
    /// </summary>
    enum BatteryStatusEnum
    {
        Poor,
        Fair,
        Good,
        Invalid,
        Damage,
        Weak,
        Normal,
        Unauthorized,
        Not_Installed,
        Not_Determined,
        None,
        Error
    }
}
