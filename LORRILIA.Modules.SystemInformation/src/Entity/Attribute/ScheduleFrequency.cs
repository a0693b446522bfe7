/*
 * Schedule repeat codes; ONCE is -1, set apart from the repeating values 0 to 4.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Entity.Attribute
{
    public enum ScheduleFrequency : int
    {
        ONCE = -1,
        DAILY = 0,
        WEEKLY = 1,
        EVERY_TWO_WEEKS = 2,
        MONTHLY = 3,
        LAST_DAY = 4
    }
}
