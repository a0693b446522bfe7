/*
 * Registers the program's Windows Task Scheduler entries: a hardware scan, a logon notification
 * and a twice-daily status launcher. Each creator fills a TaskInfo with executable path, trigger,
 * run level and folder, then hands it to Task.AddTask. The EnableOrCreate methods first ask
 * Task.Exists and only re-enable an existing task, so its schedule and settings are kept. All
 * tasks use the users group name with the group logon type, so they run for members of that group
 * rather than for one account.
 */
using LORRILIA.Core.Helper;
using LORRILIA.Core.Security;
using System;

namespace LORRILIA.Core.Windows.Scheduler
{
    public class TaskHelper
    {
        #region Constants

        private const string POSTPONE = "Postpone";
        private const string LORRILIA_EXE = "LORRILIA.exe";
        private const string LORRILIA_NOTIFY_EXE = "LORRILIANotify.exe";
        private const string UPDATE_STATUS_EXE = "LORRILIA.Services.UpdateStatusService.exe";
        private const string USER_TASK_NAME = "Evritra Solution Center Notifications";
        private const string SERVICE_TASK_NAME = "Evritra Solution Center Launcher";
        #endregion

        #region Hardware Schedule Task
        public static void EnableOrCreateFirstHWSchedule()
        {
            if(Task.Exists("LORRILIAHardwareScan", @"\Lenovo\LORRILIA"))
            {
                Task.EnableTask("LORRILIAHardwareScan", @"\Lenovo\LORRILIA");
            }
            else
            {
                // A fresh schedule is monthly and starts one month and one hour from now, so setup
                // does not trigger an immediate scan.
                CreateHWSchedule(ScheduleFrequency.MONTHLY, DateTime.Now.AddMonths(1).AddHours(1));
            }
        }

        public static void CreateHWSchedule(ScheduleFrequency frequency, DateTime startDate, bool isPostpone = false, bool runOnLastDayOfMonth = false)
        {
            string taskName = "LORRILIAHardwareScan";  //Task Name

            string triggerId = "triggerHWSchedule";
            // A postponed scan gets "Postpone" appended to both task name and trigger id, giving
            // "LORRILIAHardwareScanPostpone", so it is registered under a different name from the
            // regular scan.
            if (isPostpone)
            {
                taskName += POSTPONE;
                triggerId += POSTPONE;
            }
            string exeDir = System.IO.Path.Combine(PathHelper.GetLorriliaPath(), LORRILIA_EXE);
            // The parallel instance policy lets a scan start while another is still running, and
            // the highest run level gives the scan elevated rights.
            TaskInfo taskInfo = new TaskInfo()
            {
                UserId = UserHelper.GetUsersGroupName(),
                LogonType = TaskScheduler._TASK_LOGON_TYPE.TASK_LOGON_GROUP,
                InstancePolicy = TaskScheduler._TASK_INSTANCES_POLICY.TASK_INSTANCES_PARALLEL,
                RunLevel = TaskScheduler._TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST,
                TaskName = taskName,
                Executable = exeDir,
                Arguments = "-diag HWScan",
                TriggerId = triggerId,
                StartBoundary = startDate,
                ActionId = "actionHWSchedule",
                Folder = @"\Lenovo\LORRILIA",
                Type = ScheduleType.HARDWARESCAN,
                Frequency = frequency,
                RunOnLastDayOfMonth = runOnLastDayOfMonth
            };

            Task.AddTask(taskInfo);
        }
        #endregion

        #region LORRILIA Notify Task

        public static void EnableOrCreateLORRILIANotifyTask()
        {
            if(Task.Exists(USER_TASK_NAME, @"\Lenovo\LORRILIA"))
            {
                Task.EnableTask(USER_TASK_NAME, @"\Lenovo\LORRILIA");
            }
            else
            {
                CreateLORRILIANotifyTask();
            }
        }
        public static void CreateLORRILIANotifyTask()
        {
            string exeDir = PathHelper.GetLorriliaPath();
            string exeFullPath = System.IO.Path.Combine(exeDir, LORRILIA_NOTIFY_EXE);

            // Runs at each logon after a one-minute delay, at the least-privilege (LUA) level with
            // "/show"; ignore-new stops a second instance from starting while one runs.
            TaskInfo taskInfo = new TaskInfo()
            {
                UserId = UserHelper.GetUsersGroupName(),
                LogonType = TaskScheduler._TASK_LOGON_TYPE.TASK_LOGON_GROUP,
                InstancePolicy = TaskScheduler._TASK_INSTANCES_POLICY.TASK_INSTANCES_IGNORE_NEW,
                RunLevel = TaskScheduler._TASK_RUNLEVEL.TASK_RUNLEVEL_LUA,
                TaskName = USER_TASK_NAME,
                Executable = exeFullPath,
                Arguments = "/show",
                WorkingDirectory = exeDir,
                TriggerId = "triggerLORRILIANotify",
                ActionId = "actionLORRILIANotify",
                Folder = @"\Lenovo\LORRILIA",
                Frequency = ScheduleFrequency.ON_LOGON,
                MinutesDelay = 1,
            };
            Task.AddTask(taskInfo);
        }
        #endregion

        #region LORRILIA Launcher Task

        public static void CreateLORRILIALauncherTask()
        {
            string exeDir = PathHelper.GetLorriliaPath();
            // The executable comes from the app path, while the working directory is the install
            // path from GetLorriliaPath, so the two can differ.
            string exeFullPath = System.IO.Path.Combine(PathHelper.GetLorriliaAppPath(), UPDATE_STATUS_EXE);

            // Unlike the other tasks, this one sits in the parent folder, runs twice a day after a
            // ten-minute delay, and has no enable-or-create wrapper.
            TaskInfo taskInfo = new TaskInfo()
            {
                UserId = UserHelper.GetUsersGroupName(),
                LogonType = TaskScheduler._TASK_LOGON_TYPE.TASK_LOGON_GROUP,
                InstancePolicy = TaskScheduler._TASK_INSTANCES_POLICY.TASK_INSTANCES_IGNORE_NEW,
                RunLevel = TaskScheduler._TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST,
                TaskName = SERVICE_TASK_NAME,
                Executable = exeFullPath,
                Arguments = "UpdateStatus",
                WorkingDirectory = exeDir,
                TriggerId = "triggerLORRILIALauncher",
                ActionId = "actionLORRILIALauncher",
                Folder = @"\Lenovo",
                Frequency = ScheduleFrequency.TWICE_A_DAY,
                MinutesDelay = 10,
            };
            Task.AddTask(taskInfo);
        }

        #endregion
    }
}
