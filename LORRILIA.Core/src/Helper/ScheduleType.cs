namespace LORRILIA.Core.Helper
{
    /// <summary>
    /// The two kinds of scheduled task: a hardware scan or a software update.
    /// </summary>
    public enum ScheduleType
    {
        HARDWARESCAN,
        SOFTWAREUPDATE
    }
}
