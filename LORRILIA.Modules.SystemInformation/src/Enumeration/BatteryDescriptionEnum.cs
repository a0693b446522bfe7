/*
 * Internal string keys for battery condition descriptions; each value begins with Battery, and
 * most continue with Condition or ConditionValue.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Enumeration
{
    /// <summary>
    /// Available battery status description values.
    /// </summary>
    static class BatteryDescriptionEnum
    {
        public const String SOFTWARE_NOT_INSTALLED = "BatterySoftwareNotInstalled";
        public const String NOT_DETERMINED = "BatteryNotDetermined";
        public const String FAIR = "BatteryConditionValueFair";
        public const String POOR = "BatteryConditionValuePoor";
        /// <summary>
        /// The value ends in Damage, matching BatteryStatusEnum.Damage rather than the member name
        /// DAMAGED.
        /// </summary>
        public const String DAMAGED = "BatteryConditionValueDamage";
        public const String UNAUTHORIZED = "BatteryConditionValueUnauthorized";
        public const String WEAK = "BatteryConditionValueWeak";
        /// <summary>
        /// Breaks the Condition pattern: the value is BatteryAlertInvalid.
        /// </summary>
        public const String INVALID = "BatteryAlertInvalid";
        public const String BATTERY_NOT_INSTALLED = "BatteryConditionNotInstalled";
    }

}
