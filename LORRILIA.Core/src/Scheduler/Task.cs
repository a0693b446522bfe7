/*
 * Creates, runs, reads back and deletes Windows Task Scheduler tasks that launch the program's
 * executable, and mirrors recurring schedules into settings.xml under the program data folder. The
 * Create*Schedule methods turn a ScheduleFrequency and start date into a trigger type plus week,
 * weekday and day-of-month bitmasks. The full AddTask then registers the task in a folder that
 * GetFolderTask finds or creates. Unless the frequency is ONCE, it calls SetParameterTask, which
 * reads the registered task back through GetTaskInformation and GetTaskInfo and copies its next
 * run time and index fields into the settings file. HWScanReschedule computes the next scan date
 * itself and registers the scan again; most methods catch failures and return false, null or error
 * entries, but the schedule builders and HWScanReschedule let exceptions propagate.
 */
using LORRILIA.Core.Helper;
using LORRILIA.Core.Security;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;



namespace LORRILIA.Core.Scheduler
{

    public static class Task
    {
        /// <summary>
        /// Scheduler folder paths use a backslash as separator and start at the root; PathFolder is
        /// that root, and GetFolderTask always starts walking from it.
        /// </summary>
        public static string PathFolder = @"\";
        public static string PathEvritraFolder = @"\Lenovo\LORRILIA";
        /// <summary>
        /// PATH_EVRITRA_FOLDER is the parent of the task folder, while PathEvritraFolder and
        /// PATH_FOLDER hold the same child path, so either one reaches the folder where tasks are
        /// registered.
        /// </summary>
        public static string PATH_EVRITRA_FOLDER = @"\Lenovo";
        public static string PATH_FOLDER = @"\Lenovo\LORRILIA";
        public static string TASK_FIRST_HW_SCAN = "CreateHardwareScanTask";
        public static string TASK_HW_SCAN = "LORRILIAHardwareScan";
        public static string TASK_HW_SCAN_POSTPONE = "LORRILIAHardwareScanPostpone";
        public static string TASK_LORRILIA_NOTIFY = "Evritra Solution Center Notifications";
        public static string TASK_LORRILIA_LAUNCHER = "Evritra Solution Center Launcher";
        public static string TASK_BACKEND = "LORRILIATaskService";

        #region API Task

        /// <summary>
        /// Registers a fixed schedule: a weekly trigger that repeats every two weeks, first
        /// starting ten seconds from now, with an action that runs Executable with no arguments; on
        /// any failure the exception goes to ErrorHandler and false is returned.
        /// </summary>
        public static bool AddTask(string TaskName, string Executable)
        {
            TaskScheduler.TaskSchedulerClass Scheduler;
            TaskScheduler.ITaskDefinition taskDefinition;
            TaskScheduler.IExecAction action;
            TaskScheduler.ITaskFolder folder;

            try
            {
                Scheduler = new TaskScheduler.TaskSchedulerClass();
                // Passing null for server, user, domain and password connects to the local
                // machine's scheduler as the current user; every later call on Scheduler needs
                // this connection.
                Scheduler.Connect(null, null, null, null);
                taskDefinition = Scheduler.NewTask(0);

                taskDefinition.RegistrationInfo.Author = "Evritra";
                taskDefinition.RegistrationInfo.Description = TaskName;
                // Highest run level makes the task run with the most elevated rights available to
                // its principal.
                taskDefinition.Principal.RunLevel = TaskScheduler._TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST;

                DateTime date = System.DateTime.Now.AddSeconds(+10);
                var weeklyTrigger = (TaskScheduler.IWeeklyTrigger)taskDefinition.Triggers.Create(TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY);
                weeklyTrigger.WeeksInterval = 2;
                // DaysOfWeek is a bitmask with Sunday in bit 0, the layout CreateHWSchedule builds
                // with 1 << DayOfWeek; 3 sets bits 0 and 1, Sunday and Monday.
                weeklyTrigger.DaysOfWeek = 3;
                weeklyTrigger.Id = "LorriliaTrigger";

                // The start boundary is written as local time in a fixed yyyy-MM-ddTHH:mm:ss
                // pattern with the en-US culture, so the machine's regional settings cannot change
                // the digits or separators the scheduler parses.
                weeklyTrigger.StartBoundary = date.ToString("yyyy-MM-ddTHH:mm:ss", new System.Globalization.CultureInfo("en-US"));

                action = (TaskScheduler.IExecAction)taskDefinition.Actions.Create(TaskScheduler._TASK_ACTION_TYPE.TASK_ACTION_EXEC);
                action.Id = "LorriliaAction";
                action.Path = Executable;

                folder = GetFolderTask(Scheduler, Task.PathEvritraFolder);
                // TASK_CREATE_OR_UPDATE replaces a task with the same name instead of failing;
                // with TASK_LOGON_NONE and no user or password, no credentials are stored.
                folder.RegisterTaskDefinition(TaskName,
                    taskDefinition,
                    (int)TaskScheduler._TASK_CREATION.TASK_CREATE_OR_UPDATE,
                    null, // no user
                    null, // no password
                    TaskScheduler._TASK_LOGON_TYPE.TASK_LOGON_NONE,
                    ""
                );

                return true;
            }
            catch (System.Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
                return false;
            }
        }

        public static void CreateFirstHWSchedule()
        {
            // The first scan is set for one month and one hour from now, turned into an
            // invariant-culture string and handed to the string overload, which converts it back
            // into a DateTime.
            CreateHWSchedule(ScheduleFrequency.MONTHLY, DateTime.Now.AddMonths(1).AddHours(1).ToString(CultureInfo.InvariantCulture));
        }

        public static void CreateFirstTVSUSchedule(string keyPath)
        {
            // Starts at midnight today; the date is written with the current culture's ToString
            // and CreateTVSUSchedule reads it back with DateTime.Parse in the same culture.
            CreateTVSUSchedule(ScheduleFrequency.MONTHLY, new System.DateTime(System.DateTime.Now.Year, System.DateTime.Now.Month, System.DateTime.Now.Day, 0, 0, 0).ToString(), keyPath);
        }

        public static void CreateHWSchedule(ScheduleFrequency frequency, String startDate)
        {
            CreateHWSchedule(frequency, startDate, false);
        }

        public static void CreateHWSchedule(ScheduleFrequency frequency, DateTime startDate)
        {
            CreateHWSchedule(frequency, startDate, false, false);
        }

        public static void CreateHWSchedule(ScheduleFrequency frequency, String startDate, bool isPostpone)
        {
            // The converted value is cast straight to DateTime, so a conversion that yields null
            // throws here, and nothing in this overload catches it.
            CreateHWSchedule(frequency, (DateTime)Util.ConvertToDateDefaultCulture(startDate), isPostpone, false);
        }

        /// <summary>
        /// Builds and registers the scan task that runs the program with "-diag HWScan". A
        /// postponed scan gets "Postpone" appended to both its task name and trigger id, so it sits
        /// beside the regular scan task instead of replacing it.
        /// </summary>
        public static void CreateHWSchedule(ScheduleFrequency frequency, DateTime startDate, bool isPostpone, bool runOnLastDayOfMonth)
        {
            string strKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";
            string taskName = TASK_HW_SCAN;

            string triggerId = "triggerHWSchedule";
            bool runIfAppIsNotActive = true;
            if (isPostpone)
            {
                taskName += "Postpone";
                triggerId += "Postpone";
            }

            TaskScheduler._TASK_TRIGGER_TYPE2 triggerType;

            // The install directory is read from the App Paths registry key, trying the 64-bit
            // registry view first and the 32-bit view only when that value is null or empty.
            var path = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, strKeyPath, "Path");
            if (string.IsNullOrEmpty(path))
            {
                path = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, strKeyPath, "Path");
            }

            short weeksInterval = 1;
            short daysOfWeek = 1;
            // Day-of-month mask for a monthly trigger: bit n stands for day n + 1, so the 15th
            // gives 1 << 14 = 16384.
            int daysOfMonth = 1 << (startDate.Day - 1);
            // Day-of-week mask with Sunday as bit 0: a Wednesday (DayOfWeek 3) gives 1 << 3 = 8.
            daysOfWeek = (short)(1 << (int)startDate.DayOfWeek);

            string Executable;

            // ONCE uses a one-time trigger, and AddTask skips the settings update for it. LAST_DAY
            // uses a monthly trigger with the last-day flag forced on. Any frequency not listed
            // falls back to a logon trigger.
            switch (frequency)
            {
                case ScheduleFrequency.ONCE:
                    triggerType = TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_TIME;
                    break;
                case ScheduleFrequency.LAST_DAY:
                    triggerType = TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_MONTHLY;
                    runOnLastDayOfMonth = true;
                    break;
                case ScheduleFrequency.DAILY:
                    triggerType = TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_DAILY;
                    break;
                case ScheduleFrequency.MONTHLY:
                    triggerType = TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_MONTHLY;
                    break;
                case ScheduleFrequency.WEEKLY:
                    triggerType = TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY;
                    break;
                case ScheduleFrequency.EVERY_TWO_WEEKS:
                    triggerType = TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY;
                    weeksInterval = 2;
                    break;
                default:
                    triggerType = TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_LOGON;
                    break;
            }

            // If neither registry view has the path, Path.Combine gets an empty directory and the
            // action ends up as just the quoted file name "LORRILIA.exe". The quotes keep an
            // install path with spaces as one command.
            Executable = "\"" + Path.Combine(path ?? "", "LORRILIA.exe") + "\"";

            AddTask(
                    taskName,
                    Executable,
                    "-diag HWScan",
                    triggerType,
                    triggerId,
                    startDate,
                    TaskScheduler._TASK_ACTION_TYPE.TASK_ACTION_EXEC,
                    weeksInterval,
                    daysOfWeek,
                    daysOfMonth,
                    "actionHWSchedule",
                    Task.PATH_FOLDER,
                    ScheduleType.HARDWARESCAN,
                    frequency,
                    runIfAppIsNotActive,
                    runOnLastDayOfMonth
                    );


        }

        /// <summary>
        /// Registers the "TVSUSoftwareUpdate" task, which runs the executable found under Keypath
        /// with "/CM -search C -action LIST". DateTime.Parse uses the current culture and throws on
        /// unreadable text, and nothing here catches it.
        /// </summary>
        public static void CreateTVSUSchedule(ScheduleFrequency frequency, String startDateTime, string Keypath)
        {
            DateTime startDate = DateTime.Parse(startDateTime);

            TaskScheduler._TASK_TRIGGER_TYPE2 triggerType;

            short weeksInterval = 1;
            short daysOfWeek = 1;
            int daysOfMonth = 1;

            bool isPostpone = false;
            bool runOnLastDayOfMonth = false;

            // Unlike CreateHWSchedule, this switch has no ONCE or LAST_DAY case, so those
            // frequencies fall through to a logon trigger.
            switch (frequency)
            {
                case ScheduleFrequency.DAILY:
                    triggerType = TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_DAILY;
                    break;
                case ScheduleFrequency.MONTHLY:
                    triggerType = TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_MONTHLY;
                    break;
                case ScheduleFrequency.WEEKLY:
                    triggerType = TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY;
                    break;
                case ScheduleFrequency.EVERY_TWO_WEEKS:
                    triggerType = TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY;
                    weeksInterval = 2;
                    break;
                default:
                    triggerType = TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_LOGON;
                    break;
            }

            // Calculate daysOfWeek
            daysOfWeek = (short)(daysOfWeek << (int)startDate.DayOfWeek);
            // Both masks are built from the start date after the switch, using the same bit layout
            // as CreateHWSchedule. For example, a start on the 1st gives 1 << 0 = 1.
            daysOfMonth = daysOfMonth << (startDate.Day - 1);

            // Path.Combine throws ArgumentNullException when Keypath is null; this method does not
            // catch it.
            string Executable = "\"" + Path.Combine(Keypath, "LORRILIA.exe") + "\"";

            AddTask("TVSUSoftwareUpdate",
                            Executable,
                            "/CM -search C -action LIST",
                            triggerType,
                            "triggerTVSUSchedule",
                            startDate,
                            TaskScheduler._TASK_ACTION_TYPE.TASK_ACTION_EXEC,
                            weeksInterval,
                            daysOfWeek,
                            daysOfMonth,
                            "actionTVSUSchedule",
                            PATH_FOLDER,
                            ScheduleType.SOFTWAREUPDATE,
                            frequency,
                            isPostpone,
                            runOnLastDayOfMonth);
        }

        /// <summary>
        /// General registration path used by both schedule builders. The task is always registered
        /// in PathEvritraFolder; Folder is used only when SetParameterTask reads the task back.
        /// Both callers pass PATH_FOLDER, which holds the same path, so the read-back finds the
        /// task just saved. Any exception is logged through Logger and turned into false.
        /// </summary>
        public static bool AddTask(string TaskName, string Executable, string Arguments, TaskScheduler._TASK_TRIGGER_TYPE2 triggerType, string triggerId, DateTime startBoundary, TaskScheduler._TASK_ACTION_TYPE actionType, Int16 weeksInterval, Int16 daysOfWeek, int daysOfMonth, string actionId, String Folder, ScheduleType Type, ScheduleFrequency Frequency, bool RunOnIdle, bool runOnLastDayOfMonth)
        {
            try
            {
                TaskScheduler.TaskSchedulerClass Scheduler = new TaskScheduler.TaskSchedulerClass();
                Scheduler.Connect(null, null, null, null);

                TaskScheduler.ITaskDefinition taskDefinition = Scheduler.NewTask(0);

                taskDefinition.RegistrationInfo.Author = "EvritraSolutionCenter";

                taskDefinition.RegistrationInfo.Description = TaskName;

                taskDefinition.Principal.RunLevel = TaskScheduler._TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST;

                // StartWhenAvailable lets the scheduler run a start it missed, for example while
                // the machine was off, as soon as it can. The parallel instance policy lets a new
                // run start while an earlier one is still going.
                taskDefinition.Settings.StartWhenAvailable = true;

                taskDefinition.Settings.MultipleInstances = TaskScheduler._TASK_INSTANCES_POLICY.TASK_INSTANCES_PARALLEL;

                TaskScheduler.ITrigger trigger = taskDefinition.Triggers.Create(triggerType);
                trigger.Id = triggerId;

                // Like the simpler AddTask, the start boundary is local time in a fixed en-US
                // pattern, so the result does not depend on the machine's culture.
                trigger.StartBoundary = startBoundary.ToString("yyyy-MM-ddTHH:mm:ss", new System.Globalization.CultureInfo("en-US"));

                TaskScheduler.IExecAction action = (TaskScheduler.IExecAction)taskDefinition.Actions.Create(actionType);

                action.Id = actionId;
                action.Path = Executable;
                action.Arguments = Arguments;

                // Only weekly triggers take these values; zero or negative inputs are raised to 1,
                // meaning every week and Sunday only.
                if (trigger is TaskScheduler.IWeeklyTrigger)
                {
                    if (weeksInterval <= 0) weeksInterval = 1;
                    if (daysOfWeek <= 0) daysOfWeek = 1;

                    ((TaskScheduler.IWeeklyTrigger)trigger).WeeksInterval = weeksInterval;
                    ((TaskScheduler.IWeeklyTrigger)trigger).DaysOfWeek = daysOfWeek;
                }

                // A monthly trigger gets either the last-day flag or the day-of-month bitmask,
                // never both; with the flag set, daysOfMonth is ignored.
                if (trigger is TaskScheduler.IMonthlyTrigger)
                {
                    if (runOnLastDayOfMonth)
                    {
                        ((TaskScheduler.IMonthlyTrigger)trigger).RunOnLastDayOfMonth = true;
                    }
                    else
                    {
                        ((TaskScheduler.IMonthlyTrigger)trigger).DaysOfMonth = daysOfMonth;
                    }
                }

                // Setting this to false lets the task also start while the machine runs on
                // battery.
                taskDefinition.Settings.DisallowStartIfOnBatteries = false;

                TaskScheduler.ITaskFolder folder = GetFolderTask(Scheduler, Task.PathEvritraFolder);
                // TASK_LOGON_GROUP with the group name from Util.GetUsersGroupName and no password
                // lets the task run for members of that group, as the inline comment notes.
                // CREATE_OR_UPDATE overwrites a task that already has this name.
                folder.RegisterTaskDefinition(TaskName,
                        taskDefinition,
                        (int)TaskScheduler._TASK_CREATION.TASK_CREATE_OR_UPDATE,
                        Util.GetUsersGroupName(), //Usuários do computador, para qualquer usuário logado
                        null,
                        TaskScheduler._TASK_LOGON_TYPE.TASK_LOGON_GROUP,
                        "");

                // One-time tasks are not written into settings.xml; every other frequency reads
                // the newly registered task back and stores its schedule fields.
                if (Frequency != ScheduleFrequency.ONCE)
                    SetParameterTask(Folder, TaskName, Frequency, Type, startBoundary);


                return true;
            }
            catch (System.Exception exception)
            {
                LORRILIA.Core.Logger.getInstance().error(exception);
                return false;
            }
        }

        /// <summary>
        /// Walks the backslash-separated path one segment at a time, starting at the root, and
        /// creates any segment the scheduler reports missing. For example, "\A\B" splits into "",
        /// "A" and "B": the empty leading part is skipped, then A and B are opened or created in
        /// turn. Errors other than FileNotFoundException are swallowed, leaving folder at the last
        /// segment that opened.
        /// </summary>
        public static TaskScheduler.ITaskFolder GetFolderTask(TaskScheduler.TaskSchedulerClass scheduler, string folderName)
        {
            TaskScheduler.ITaskFolder folder = scheduler.GetFolder(Task.PathFolder);
            string folderFull = "";
            string[] folders = folderName.Split('\\');
            foreach (string foldertmp in folders)
            {
                try
                {
                    if (foldertmp != "")
                    {
                        folder = folder.GetFolder(foldertmp);
                        folderFull += "\\" + foldertmp;
                    }
                }
                catch (FileNotFoundException)
                {
                    // A missing folder is created under the path built so far, and then opened
                    // again by its full path, so the next segment is looked up inside the new
                    // folder.
                    folder = scheduler.GetFolder(folderFull).CreateFolder(foldertmp, null);
                    folderFull += "\\" + foldertmp;
                    folder = scheduler.GetFolder(folderFull);
                }
                catch { }
            }
            return folder;
        }

        /// <summary>
        /// Resolves the install directory from the App Paths key, 64-bit view first, and returns
        /// the quoted full path of the main executable. If neither view has a value, only the
        /// quoted file name is returned.
        /// </summary>
        private static string GetLORRILIAPath()
        {
            string strKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";
            var path = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, strKeyPath, "Path");
            if (string.IsNullOrEmpty(path))
            {
                path = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, strKeyPath, "Path");
            }
            path = "\"" + Path.Combine(path ?? "", "LORRILIA.exe") + "\"";
            return path;
        }

        /// <summary>
        /// Same registry lookup as GetLORRILIAPath, but the result points to the service executable
        /// in the App subfolder.
        /// </summary>
        private static string GetLORRILIAPathBackEndOnly()
        {
            string strKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";
            var path = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, strKeyPath, "Path");
            if (string.IsNullOrEmpty(path))
            {
                path = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, strKeyPath, "Path");
            }
            path = "\"" + Path.Combine(path ?? "", @"App\LORRILIAService.exe") + "\"";
            return path;
        }

        /// <summary>
        /// Returns the same quoted service executable path as GetLORRILIAPathBackEndOnly, built the
        /// same way.
        /// </summary>
        private static string GetAppPath()
        {
            string strKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";
            var path = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, strKeyPath, "Path");
            if (string.IsNullOrEmpty(path))
            {
                path = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, strKeyPath, "Path");
            }
            path = "\"" + Path.Combine(path ?? "", @"App\LORRILIAService.exe") + "\"";
            return path;
        }

        /// <summary>
        /// Same lookup, pointing at the scheduler executable in the App subfolder.
        /// </summary>
        private static string GetLORRILIASchedulerPath()
        {
            string strKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\LORRILIA.exe";
            var path = RegistryClass64.GetRegKey64(RegistryClass64.HKEY_LOCAL_MACHINE, strKeyPath, "Path");
            if (string.IsNullOrEmpty(path))
            {
                path = RegistryClass64.GetRegKey32(RegistryClass64.HKEY_LOCAL_MACHINE, strKeyPath, "Path");
            }
            path = "\"" + Path.Combine(path ?? "", @"App\LORRILIAScheduler.exe") + "\"";
            return path;
        }

        /// <summary>
        /// Starts an already registered task from PathEvritraFolder right away with no run
        /// parameters; a missing task or other failure is logged and reported as false.
        /// </summary>
        public static bool RunTask(string TaskName)
        {
            try
            {
                TaskScheduler.TaskSchedulerClass Scheduler = new TaskScheduler.TaskSchedulerClass();
                Scheduler.Connect(null, null, null, null);

                TaskScheduler.ITaskFolder folder = GetFolderTask(Scheduler, Task.PathEvritraFolder);
                TaskScheduler.IRegisteredTask task = folder.GetTask(TaskName);
                task.Run(null);


                return true;
            }
            catch (System.Exception exception)
            {
                LORRILIA.Core.Logger.getInstance().error(exception);
                return false;
            }
        }

        /// <summary>
        /// Deletes one task from the given folder; the flags argument of DeleteTask must be 0.
        /// Failures, such as a task that does not exist, go to ErrorHandler and return false.
        /// </summary>
        public static bool RemoveTask(string TaskName, String Folder)
        {
            try
            {
                TaskScheduler.TaskSchedulerClass Scheduler = new TaskScheduler.TaskSchedulerClass();
                Scheduler.Connect(null, null, null, null);

                TaskScheduler.ITaskFolder folder = GetFolderTask(Scheduler, Folder);
                folder.DeleteTask(TaskName, 0);

                return true;
            }
            catch (System.Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
                return false;
            }
        }

        /// <summary>
        /// Opens the parent folder first and removes the known tasks. Three of them sit in the
        /// child folder and the launcher task sits in the parent. Each RemoveTask call handles its
        /// own failure, so a task that is already gone does not stop the rest. If deleting the
        /// child folder throws, the method returns false without logging.
        /// </summary>
        public static bool RemoveFolder()
        {
            try
            {
                TaskScheduler.TaskSchedulerClass Scheduler = new TaskScheduler.TaskSchedulerClass();
                Scheduler.Connect(null, null, null, null);

                TaskScheduler.ITaskFolder folder = GetFolderTask(Scheduler, Task.PATH_EVRITRA_FOLDER);

                RemoveTask(Task.TASK_LORRILIA_NOTIFY, Task.PATH_FOLDER);
                RemoveTask(Task.TASK_HW_SCAN, Task.PATH_FOLDER);
                RemoveTask(Task.TASK_HW_SCAN_POSTPONE, Task.PATH_FOLDER);
                RemoveTask(Task.TASK_LORRILIA_LAUNCHER, Task.PATH_EVRITRA_FOLDER);

                folder.DeleteFolder("LORRILIA", 0);

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Flattens GetTaskInfo into "Enabled", "NextRunTime" and "LastRunTime" entries.
        /// GetTaskInfo returns null on failure, so task.Enabled then throws before anything is
        /// added, and the caller gets only an "ERROR" entry holding the message.
        /// </summary>
        public static Dictionary<string, string> GetTaskInformation(String Folder, string TaskName)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            try
            {
                TaskInfo task = GetTaskInfo(Folder, TaskName);

                dictionary.Add("Enabled", task.Enabled);
                dictionary.Add("NextRunTime", task.NextRunTime);
                dictionary.Add("LastRunTime", task.LastRunTime);

                return dictionary;
            }
            catch (System.Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
                dictionary.Add("ERROR", e.Message);
                return dictionary;
            }
        }

        /// <summary>
        /// Reads a registered task and fills TaskInfo. Times are written in the en-US MM/dd/yyyy
        /// HH:mm:ss pattern, and the frequency comes from the trigger type and the task's XML. Any
        /// missing task or XML element ends in an exception, which is passed to ErrorHandler, and
        /// null is returned.
        /// </summary>
        public static TaskInfo GetTaskInfo(String Folder, String TaskName)
        {
            try
            {
                TaskInfo task = new TaskInfo();

                //Scheduler initialization
                TaskScheduler.TaskSchedulerClass Scheduler = new TaskScheduler.TaskSchedulerClass();
                Scheduler.Connect(null, null, null, null);

                TaskScheduler.ITaskFolder folder = GetFolderTask(Scheduler, Folder);
                TaskScheduler.IRegisteredTask mytask = folder.GetTask(TaskName);

                CultureInfo Cult = new CultureInfo("en-US");

                task.Enabled = mytask.Enabled.ToString();
                task.LastRunTime = mytask.LastRunTime.ToString("MM/dd/yyyy HH:mm:ss", Cult);
                task.NextRunTime = mytask.NextRunTime.ToString("MM/dd/yyyy HH:mm:ss", Cult);

                // Day and Hour come from the next scheduled run, not from the original start
                // boundary.
                task.Day = mytask.NextRunTime.Day;
                task.Hour = mytask.NextRunTime.Hour;

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(mytask.Xml);

                if (mytask.Definition.Triggers.Count > 0)
                {
                    // The scheduler's COM trigger collection is indexed from 1, so index 1 is the
                    // first trigger; any other triggers are ignored.
                    TaskScheduler._TASK_TRIGGER_TYPE2 triggerType = mytask.Definition.Triggers[1].Type;
                    switch (triggerType)
                    {
                        case TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_DAILY:
                            task.Frequency = (int)ScheduleFrequency.DAILY;
                            break;
                        case TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY:
                            // The weekly interval is read from the task XML. A value of "1" maps
                            // to WEEKLY and any other value to EVERY_TWO_WEEKS. Trigger types not
                            // handled by this switch leave Frequency at its default of 0.
                            String weeksInterval = doc["Task"]["Triggers"]["CalendarTrigger"]["ScheduleByWeek"]["WeeksInterval"].InnerText;
                            task.Frequency = weeksInterval == "1" ? (int)ScheduleFrequency.WEEKLY : (int)ScheduleFrequency.EVERY_TWO_WEEKS;
                            break;
                        case TaskScheduler._TASK_TRIGGER_TYPE2.TASK_TRIGGER_MONTHLY:
                            task.Frequency = (int)ScheduleFrequency.MONTHLY;
                            // A monthly trigger set to run on the last day stores "Last" in the
                            // first Day element of DaysOfMonth; that is what sets LastDay.
                            task.LastDay = doc["Task"]["Triggers"]["CalendarTrigger"]["ScheduleByMonth"]["DaysOfMonth"]["Day"].InnerText == "Last";
                            break;
                    }
                }

                return task;
            }
            catch (System.Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
                return null;
            }
        }

        /// <summary>
        /// Copies a newly registered task's schedule into settings.xml under the config element.
        /// The next run time is read back from the scheduler, reparsed with the invariant culture
        /// (compatible with the en-US month/day order GetTaskInfo writes) and written as an
        /// invariant string. The file is saved last, so a failure at any earlier step leaves it
        /// unchanged.
        /// </summary>
        public static Dictionary<string, string> SetParameterTask(String Folder, string TaskName, ScheduleFrequency frequency, ScheduleType Type, DateTime Date)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();

            try
            {
                dictionary = GetTaskInformation(Folder, TaskName);

                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(Util.ProgramDataLORRILIAPath, "settings.xml"));

                string Enabled = string.Empty, NextRunTime = string.Empty, FrequencyIndex = string.Empty, TimeIndex = string.Empty, DayIndex = string.Empty, DayOfWeekIndex = string.Empty;

                // Hardware scans set all six element names. Software updates set only the next-run
                // and enabled names. Any other type leaves the names empty, and the lookup that
                // follows throws.
                switch (Type)
                {

                    case ScheduleType.HARDWARESCAN:
                        //Scheduler HW
                        NextRunTime = "HardwareCheckScheduleNextRun";
                        Enabled = "HardwareCheckScheduleEnabled";
                        FrequencyIndex = "HardwareCheckScheduleFrequencyIndex";
                        TimeIndex = "HardwareCheckScheduleTimeIndex";
                        DayIndex = "HardwareCheckScheduleDayIndex";
                        DayOfWeekIndex = "HardwareCheckScheduleDayOfWeekIndex";
                        break;
                    case ScheduleType.SOFTWAREUPDATE:
                        //Scheduler
                        NextRunTime = "UpdateScheduleNextRun";
                        Enabled = "UpdateScheduleEnabled";
                        break;
                }

                doc["config"][NextRunTime].InnerText = Convert.ToDateTime(Util.GetValue(dictionary["NextRunTime"]), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                doc["config"][Enabled].InnerText = "1";
                if (Type == ScheduleType.HARDWARESCAN)
                {
                    // A start on the 15th at 14:00 that falls on a Wednesday stores TimeIndex
                    // "14", DayOfWeekIndex "3" (Sunday is 0) and the zero-based DayIndex "14".
                    doc["config"][FrequencyIndex].InnerText = GetFrequencyIndex(frequency, Type);
                    doc["config"][TimeIndex].InnerText = Date.Hour.ToString();
                    doc["config"][DayOfWeekIndex].InnerText = Convert.ToInt32(Date.DayOfWeek).ToString();
                    doc["config"][DayIndex].InnerText = (Date.Day - 1).ToString();
                }

                doc.Save(Path.Combine(Util.ProgramDataLORRILIAPath, "settings.xml"));

                return dictionary;
            }
            catch (System.Exception)
            {
                dictionary.Add("Enabled", String.Empty);
                dictionary.Add("LastRunTime", String.Empty);
                dictionary.Add("NextRunTime", String.Empty);
                return dictionary;
            }
        }

        /// <summary>
        /// Returns the frequency's position in a per-type list as a string. For HARDWARESCAN,
        /// MONTHLY gives "3" and DAILY gives "0"; for SOFTWAREUPDATE, MONTHLY gives "1". A
        /// frequency not in the list gives "-1", such as LAST_DAY for a hardware scan. An
        /// unrecognized type gives "0".
        /// </summary>
        public static string GetFrequencyIndex(ScheduleFrequency frequency, ScheduleType type)
        {
            int index = 0;
            ScheduleFrequency[] frequenceIndex = null;
            if (type == ScheduleType.HARDWARESCAN)
            {
                frequenceIndex = new ScheduleFrequency[]{
                                    ScheduleFrequency.DAILY,
                                    ScheduleFrequency.WEEKLY,
                                    ScheduleFrequency.EVERY_TWO_WEEKS,
                                    ScheduleFrequency.MONTHLY };
            }
            else if (type == ScheduleType.SOFTWAREUPDATE)
            {
                frequenceIndex = new ScheduleFrequency[]{
                                    ScheduleFrequency.EVERY_TWO_WEEKS,
                                    ScheduleFrequency.MONTHLY};
            }
            if (frequenceIndex != null)
                index = Array.IndexOf(frequenceIndex, frequency);
            return index.ToString();
        }

        /// <summary>
        /// Computes the next hardware scan date from currentDate and the frequency given as an int.
        /// It logs both dates, removes the scan task and registers it again through the string
        /// overload. It then writes next run, frequency index and enabled into the settings
        /// document loaded at the start. A frequency not in the switch leaves the date unchanged.
        /// </summary>
        public static void HWScanReschedule(DateTime currentDate, int frequency)
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(Util.ProgramDataLORRILIAPath, "settings.xml"));
            LORRILIA.Core.Logger.getInstance().info("Current HW scan Date: ", currentDate);

            switch (frequency)
            {
                case (int)ScheduleFrequency.DAILY:
                    currentDate = currentDate.AddDays(1);
                    break;
                case (int)ScheduleFrequency.WEEKLY:
                    currentDate = currentDate.AddDays(7);
                    break;
                case (int)ScheduleFrequency.EVERY_TWO_WEEKS:
                    currentDate = currentDate.AddDays(14);
                    break;
                case (int)ScheduleFrequency.MONTHLY:
                    // The stored value is a zero-based day of month, so 1 is added to get the real
                    // day.
                    String day = doc["config"]["HardwareCheckScheduleDayIndex"].InnerText;
                    var dayValue = Convert.ToInt32(day) + 1;
                    var current = new DateTime(currentDate.Year, currentDate.Month, 1, currentDate.Hour, currentDate.Minute, currentDate.Second);
                    var next = current.AddMonths(1);
                    var postponed = next.AddMonths(1).AddDays(-1);
                    var maxDays = postponed.Day;
                    // Moves forward a month at a time until the target month is long enough. For
                    // example, a stored index of 30 (day 31) with currentDate in January first
                    // tries February, which has at most 29 days, then settles on March 31. The
                    // time of day is kept from currentDate.
                    while (dayValue > maxDays)
                    {
                        next = next.AddMonths(1);
                        postponed = next.AddMonths(1).AddDays(-1);
                        maxDays = postponed.Day;
                    }

                    currentDate = new DateTime(next.Year, next.Month, dayValue, next.Hour, next.Minute, next.Second);
                    break;
                case (int)ScheduleFrequency.LAST_DAY:
                    var currentMonth = new DateTime(currentDate.Year, currentDate.Month, 1, currentDate.Hour, currentDate.Minute, currentDate.Second);
                    // The first of the current month plus two months minus one day is the last day
                    // of the next month. For example, any day in January gives the last day of
                    // February, at the same time of day.
                    currentDate = currentMonth.AddMonths(2).AddDays(-1);
                    break;
            }


            LORRILIA.Core.Logger.getInstance().info("Next HW scan Date: ", currentDate);
            RemoveTask(TASK_HW_SCAN, PathEvritraFolder);
            CreateHWSchedule((ScheduleFrequency)frequency, currentDate.ToString(CultureInfo.InvariantCulture)); //agenda task
            // doc was loaded before CreateHWSchedule ran, and that call writes settings.xml again
            // through SetParameterTask. Saving doc below writes back this earlier copy with only
            // the three fields set here changed.
            doc["config"]["HardwareCheckScheduleNextRun"].InnerText = Convert.ToString(currentDate, CultureInfo.InvariantCulture);
            doc["config"]["HardwareCheckScheduleFrequencyIndex"].InnerText = Convert.ToString(frequency);
            doc["config"]["HardwareCheckScheduleEnabled"].InnerText = "1";
            doc.Save(Path.Combine(Util.ProgramDataLORRILIAPath, "settings.xml"));
        }

        public static string GetDayIndex(DateTime Date)
        {
            string index = "";
            return index;
        }

        public static string GetDayOfWeekIndex()
        {
            string index = "";
            return index;
        }

        #endregion API Task

    }
    /// <summary>
    /// Plain result holder filled by GetTaskInfo. Enabled is the task's bool as text ("True" or
    /// "False"). The two run times are en-US formatted strings. Frequency holds a ScheduleFrequency
    /// as an int, or 0 when the trigger type was not recognized. Day and Hour belong to the next
    /// run. LastDay marks a monthly trigger set to run on the last day of the month.
    /// </summary>
    public class TaskInfo
    {
        public String Enabled
        {
            get;
            set;
        }
        public String LastRunTime
        {
            get;
            set;
        }
        public String NextRunTime
        {
            get;
            set;
        }
        public Int32 Frequency
        {
            get;
            set;
        }
        public Int32 Day
        {
            get;
            set;
        }
        public Int32 Hour
        {
            get;
            set;
        }
        public Boolean LastDay
        {
            get;
            set;
        }
    }
}
