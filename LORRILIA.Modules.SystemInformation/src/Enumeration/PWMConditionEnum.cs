namespace LORRILIA.Modules.SystemInformation.Enumeration
{
    /// <summary>
    /// PWM Condition class
    /// </summary>
    enum PWMConditionEnum : uint 
    {      
        /// <summary>
        /// Normal
        /// </summary>
        Normal = 0x0,
        /// <summary>
        /// High temperate
        /// </summary>
        HighTemperatureWarning = 0x1,
        /// <summary>
        /// Fail to detec battery
        /// </summary>
        UnsupportBatteryDetect = 0x2,
        /// <summary>
        /// Trickle charging warning
        /// </summary>
        TrickleCharge = 0x4,
        /// <summary>
        /// Overheat error
        /// </summary>
        OverheatedError = 0x8,
        /// <summary>
        /// Battery error
        /// </summary>
        PermanentBatteryError = 0x10,
        /// <summary>
        /// Not ThinkPad
        /// </summary>
        NonThinkPad = 0x20,
        /// <summary>
        /// Wrong AC adapter
        /// </summary>
        WrongACAdapter = 0x40, 
        /// <summary>
        /// Authentication fail
        /// </summary>
        HardwareAuthenticationError = 0x80,
    }
}
