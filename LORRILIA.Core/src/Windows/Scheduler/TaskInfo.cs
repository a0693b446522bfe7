/*
 * Carries the settings for one scheduled task to Task.AddTask. The creators in TaskHelper set only
 * some properties, so the rest keep C# defaults such as null, zero and false.
 */
using LORRILIA.Core.Helper;
using System;

namespace LORRILIA.Core.Windows.Scheduler
{
    public class TaskInfo
    {
        public string UserId { get; set; }
        public TaskScheduler._TASK_LOGON_TYPE LogonType { get; set; }
        public TaskScheduler._TASK_INSTANCES_POLICY InstancePolicy { get; set; }
        public TaskScheduler._TASK_RUNLEVEL RunLevel { get; set; }
        public string Enabled { get; set; }
        public string LastRunTime { get; set; }
        public string NextRunTime { get; set; }
        public ScheduleFrequency Frequency { get; set; }

        public int Day { get; set; }
        public int Hour { get; set; }
        public bool LastDay { get; set; }
        public string TaskName { get; set; }
        public string Executable { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
        public TaskScheduler._TASK_TRIGGER_TYPE2 TriggerType { get; set; }
        public string TriggerId { get; set; }
        /// <summary>
        /// The logon and twice-daily tasks never set this and leave it null; only the hardware scan
        /// gives a start time.
        /// </summary>
        public DateTime? StartBoundary { get; set; }
        /// <summary>
        /// TaskHelper sets 1 for the notification task and 10 for the launcher task.
        /// </summary>
        public short MinutesDelay { get; set; }
        public TaskScheduler._TASK_ACTION_TYPE ActionType { get; set; }
        public short WeeksInterval { get; set; }
        public short DaysOfWeek { get; set; }
        public int DaysOfMonth { get; set; }
        public string ActionId { get; set; }
        public string Folder { get; set; }
        public ScheduleType Type { get; set; }
        public bool RunOnLastDayOfMonth { get; set; }
    }
}
