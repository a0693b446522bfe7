namespace LORRILIA.Core.Helper
{
    /// <summary>
    /// How often a scheduled task runs: ONCE is -1, and the rest count up from DAILY at 0 to
    /// TWICE_A_DAY at 7.
    /// </summary>
    public enum ScheduleFrequency
    {
        ONCE = -1,
        DAILY = 0,
        WEEKLY = 1,
        EVERY_TWO_WEEKS = 2,
        MONTHLY = 3,
        LAST_DAY = 4,
        ON_BOOT = 5,
        ON_LOGON = 6,
        TWICE_A_DAY = 7
    }
}
