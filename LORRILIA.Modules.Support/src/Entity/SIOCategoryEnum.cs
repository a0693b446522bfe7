namespace LORRILIA.Modules.Support.Entity
{
    /// <summary>
    /// Defines all available health summary categories
    /// </summary>
    public enum SIOCategoryEnum {
        /// <summary>
        /// Implicit values 0 to 6 follow declaration order, and NONE (-1) lies outside them.
        /// </summary>
        BIOS,
        FANS,
        FPIO,
        POWER_SUPPLY,
        SYSTEM,
        SYSTEM_VOLTAGE,
        THERMALS,

        /// <summary>
        /// Dummy category for macro-like manipulation of codes category (selecting all available categories)
        /// </summary>
        NONE = -1
    }

    /// <summary>
    /// Defines all available health summary event types
    /// </summary>
    public enum SIOTypeEnum {
        /// <summary>
        /// The default value of this enum is INFORMATIONAL (0), not NONE.
        /// </summary>
        INFORMATIONAL,
        WARNING,
        ERROR,
        CATASTROPHIC_ERROR,

        /// <summary>
        /// Dummy event type for macro-like manipulation of event types (selecting all available codes)
        /// </summary>
        NONE = -1
    }
}
