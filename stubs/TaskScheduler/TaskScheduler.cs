// Stand-in for the COM interop of the Windows Task Scheduler (taskschd.dll), which does not exist here.
// It holds the types and members that LORRILIA's Core calls. Registered tasks are kept as Task Scheduler
// XML files, one folder per task folder, under LORRILIA_TASKS_PATH (default: <CommonApplicationData>/TaskScheduler),
// so a task registered once can be read back, run, and deleted. Run starts the task's command.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace TaskScheduler
{
    public enum _TASK_TRIGGER_TYPE2 { TASK_TRIGGER_TIME = 1, TASK_TRIGGER_DAILY = 2, TASK_TRIGGER_WEEKLY = 3, TASK_TRIGGER_MONTHLY = 4, TASK_TRIGGER_LOGON = 9 }
    public enum _TASK_ACTION_TYPE { TASK_ACTION_EXEC = 0 }
    public enum _TASK_CREATION { TASK_CREATE_OR_UPDATE = 6 }
    public enum _TASK_LOGON_TYPE { TASK_LOGON_NONE = 0, TASK_LOGON_GROUP = 4 }
    public enum _TASK_RUNLEVEL { TASK_RUNLEVEL_LUA = 0, TASK_RUNLEVEL_HIGHEST = 1 }
    public enum _TASK_INSTANCES_POLICY { TASK_INSTANCES_PARALLEL = 0, TASK_INSTANCES_IGNORE_NEW = 2 }

    public interface ITrigger
    {
        _TASK_TRIGGER_TYPE2 Type { get; }
        string Id { get; set; }
        string StartBoundary { get; set; }
    }

    public interface IWeeklyTrigger : ITrigger
    {
        short WeeksInterval { get; set; }
        short DaysOfWeek { get; set; }
    }

    public interface IMonthlyTrigger : ITrigger
    {
        int DaysOfMonth { get; set; }
        bool RunOnLastDayOfMonth { get; set; }
    }

    public interface IExecAction
    {
        string Id { get; set; }
        string Path { get; set; }
        string Arguments { get; set; }
    }

    public interface ITaskDefinition
    {
        RegistrationInfo RegistrationInfo { get; }
        Principal Principal { get; }
        TaskSettings Settings { get; }
        TriggerCollection Triggers { get; }
        ActionCollection Actions { get; }
    }

    public interface IRegisteredTask
    {
        bool Enabled { get; set; }
        DateTime LastRunTime { get; }
        DateTime NextRunTime { get; }
        string Xml { get; }
        ITaskDefinition Definition { get; }
        object Run(object parameters);
    }

    public interface ITaskFolder
    {
        ITaskFolder GetFolder(string path);
        ITaskFolder CreateFolder(string subFolderName, object sddl);
        void DeleteFolder(string subFolderName, int flags);
        IRegisteredTask GetTask(string path);
        void DeleteTask(string name, int flags);
        IRegisteredTask RegisterTaskDefinition(string path, ITaskDefinition definition, int flags, object userId, object password, _TASK_LOGON_TYPE logonType, object sddl);
    }

    public class RegistrationInfo
    {
        public string Author { get; set; }
        public string Description { get; set; }
    }

    public class Principal
    {
        public _TASK_RUNLEVEL RunLevel { get; set; }
    }

    public class TaskSettings
    {
        public bool Enabled { get; set; } = true;
        public bool StartWhenAvailable { get; set; }
        public bool DisallowStartIfOnBatteries { get; set; } = true;
        public _TASK_INSTANCES_POLICY MultipleInstances { get; set; }
    }

    internal class Trigger : IWeeklyTrigger, IMonthlyTrigger
    {
        public _TASK_TRIGGER_TYPE2 Type { get; set; }
        public string Id { get; set; }
        public string StartBoundary { get; set; }
        public short WeeksInterval { get; set; } = 1;
        public short DaysOfWeek { get; set; }
        public int DaysOfMonth { get; set; }
        public bool RunOnLastDayOfMonth { get; set; }
    }

    internal class WeeklyTrigger : Trigger { }
    internal class MonthlyTrigger : Trigger { }

    public class TriggerCollection
    {
        internal readonly List<ITrigger> Items = new List<ITrigger>();

        public int Count { get { return Items.Count; } }

        // Task Scheduler collections are 1-based.
        public ITrigger this[int index] { get { return Items[index - 1]; } }

        public ITrigger Create(_TASK_TRIGGER_TYPE2 type)
        {
            Trigger trigger = type == _TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY ? new WeeklyTrigger()
                : type == _TASK_TRIGGER_TYPE2.TASK_TRIGGER_MONTHLY ? (Trigger)new MonthlyTrigger() : new Trigger();
            trigger.Type = type;
            Items.Add(trigger);
            return trigger;
        }
    }

    internal class ExecAction : IExecAction
    {
        public string Id { get; set; }
        public string Path { get; set; }
        public string Arguments { get; set; }
    }

    public class ActionCollection
    {
        internal readonly List<IExecAction> Items = new List<IExecAction>();

        public object Create(_TASK_ACTION_TYPE type)
        {
            var action = new ExecAction();
            Items.Add(action);
            return action;
        }
    }

    internal class TaskDefinition : ITaskDefinition
    {
        private static readonly string[] DayNames = CultureInfo.InvariantCulture.DateTimeFormat.DayNames;

        public RegistrationInfo RegistrationInfo { get; } = new RegistrationInfo();
        public Principal Principal { get; } = new Principal();
        public TaskSettings Settings { get; } = new TaskSettings();
        public TriggerCollection Triggers { get; } = new TriggerCollection();
        public ActionCollection Actions { get; } = new ActionCollection();

        internal XElement ToXml()
        {
            return new XElement("Task",
                new XElement("RegistrationInfo",
                    new XElement("Author", RegistrationInfo.Author),
                    new XElement("Description", RegistrationInfo.Description)),
                new XElement("Principals", new XElement("Principal",
                    new XElement("RunLevel", Principal.RunLevel == _TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST ? "HighestAvailable" : "LeastPrivilege"))),
                new XElement("Settings",
                    new XElement("Enabled", Settings.Enabled),
                    new XElement("StartWhenAvailable", Settings.StartWhenAvailable),
                    new XElement("DisallowStartIfOnBatteries", Settings.DisallowStartIfOnBatteries),
                    new XElement("MultipleInstancesPolicy", Settings.MultipleInstances)),
                new XElement("Triggers", Triggers.Items.Cast<Trigger>().Select(TriggerToXml)),
                new XElement("Actions", Actions.Items.Select(a =>
                    new XElement("Exec", new XAttribute("id", a.Id ?? ""),
                        new XElement("Command", a.Path),
                        new XElement("Arguments", a.Arguments)))));
        }

        private static XElement TriggerToXml(Trigger t)
        {
            var start = new XElement("StartBoundary", t.StartBoundary);
            var id = new XAttribute("id", t.Id ?? "");
            switch (t.Type)
            {
                case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_DAILY:
                    return new XElement("CalendarTrigger", id, start, new XElement("ScheduleByDay", new XElement("DaysInterval", 1)));
                case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY:
                    return new XElement("CalendarTrigger", id, start, new XElement("ScheduleByWeek",
                        new XElement("WeeksInterval", t.WeeksInterval),
                        new XElement("DaysOfWeek", Enumerable.Range(0, 7).Where(d => (t.DaysOfWeek & (1 << d)) != 0).Select(d => new XElement(DayNames[d])))));
                case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_MONTHLY:
                    var days = t.RunOnLastDayOfMonth
                        ? new[] { new XElement("Day", "Last") }
                        : Enumerable.Range(0, 31).Where(d => (t.DaysOfMonth & (1 << d)) != 0).Select(d => new XElement("Day", d + 1)).ToArray();
                    return new XElement("CalendarTrigger", id, start, new XElement("ScheduleByMonth", new XElement("DaysOfMonth", days)));
                case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_TIME:
                    return new XElement("TimeTrigger", id, start);
                default:
                    return new XElement("LogonTrigger", id, start);
            }
        }

        internal static TaskDefinition FromXml(XElement task)
        {
            var definition = new TaskDefinition();
            definition.RegistrationInfo.Author = (string)task.Element("RegistrationInfo").Element("Author");
            definition.RegistrationInfo.Description = (string)task.Element("RegistrationInfo").Element("Description");
            definition.Principal.RunLevel = (string)task.Element("Principals").Element("Principal").Element("RunLevel") == "HighestAvailable"
                ? _TASK_RUNLEVEL.TASK_RUNLEVEL_HIGHEST : _TASK_RUNLEVEL.TASK_RUNLEVEL_LUA;
            XElement settings = task.Element("Settings");
            definition.Settings.Enabled = (bool)settings.Element("Enabled");
            definition.Settings.StartWhenAvailable = (bool)settings.Element("StartWhenAvailable");
            definition.Settings.DisallowStartIfOnBatteries = (bool)settings.Element("DisallowStartIfOnBatteries");
            definition.Settings.MultipleInstances = (_TASK_INSTANCES_POLICY)Enum.Parse(typeof(_TASK_INSTANCES_POLICY), (string)settings.Element("MultipleInstancesPolicy"));
            foreach (XElement t in task.Element("Triggers").Elements())
            {
                XElement byWeek = t.Element("ScheduleByWeek"), byMonth = t.Element("ScheduleByMonth");
                var type = t.Name == "TimeTrigger" ? _TASK_TRIGGER_TYPE2.TASK_TRIGGER_TIME
                    : t.Name == "LogonTrigger" ? _TASK_TRIGGER_TYPE2.TASK_TRIGGER_LOGON
                    : byWeek != null ? _TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY
                    : byMonth != null ? _TASK_TRIGGER_TYPE2.TASK_TRIGGER_MONTHLY
                    : _TASK_TRIGGER_TYPE2.TASK_TRIGGER_DAILY;
                var trigger = (Trigger)definition.Triggers.Create(type);
                trigger.Id = (string)t.Attribute("id");
                trigger.StartBoundary = (string)t.Element("StartBoundary");
                if (byWeek != null)
                {
                    trigger.WeeksInterval = (short)(int)byWeek.Element("WeeksInterval");
                    trigger.DaysOfWeek = (short)byWeek.Element("DaysOfWeek").Elements().Sum(d => 1 << Array.IndexOf(DayNames, d.Name.LocalName));
                }
                if (byMonth != null)
                {
                    foreach (XElement day in byMonth.Element("DaysOfMonth").Elements("Day"))
                    {
                        if (day.Value == "Last") trigger.RunOnLastDayOfMonth = true;
                        else trigger.DaysOfMonth |= 1 << (int.Parse(day.Value) - 1);
                    }
                }
            }
            foreach (XElement exec in task.Element("Actions").Elements("Exec"))
            {
                var action = (IExecAction)definition.Actions.Create(_TASK_ACTION_TYPE.TASK_ACTION_EXEC);
                action.Id = (string)exec.Attribute("id");
                action.Path = (string)exec.Element("Command");
                action.Arguments = (string)exec.Element("Arguments");
            }
            return definition;
        }
    }

    internal class RegisteredTask : IRegisteredTask
    {
        private readonly string file;
        private readonly XElement xml;

        internal RegisteredTask(string file)
        {
            this.file = file;
            xml = XElement.Load(file);
            Definition = TaskDefinition.FromXml(xml);
        }

        public ITaskDefinition Definition { get; private set; }

        public string Xml { get { return xml.ToString(); } }

        public bool Enabled
        {
            get { return Definition.Settings.Enabled; }
            set
            {
                xml.Element("Settings").SetElementValue("Enabled", value);
                Definition.Settings.Enabled = value;
                xml.Save(file);
            }
        }

        public DateTime LastRunTime
        {
            get
            {
                var lastRun = (string)xml.Attribute("lastRunTime");
                return lastRun == null ? DateTime.MinValue : DateTime.Parse(lastRun, CultureInfo.InvariantCulture);
            }
        }

        public DateTime NextRunTime
        {
            get
            {
                if (!Enabled || Definition.Triggers.Count == 0)
                {
                    return DateTime.MinValue;
                }
                var trigger = (Trigger)Definition.Triggers[1];
                DateTime next = DateTime.Parse(trigger.StartBoundary, CultureInfo.InvariantCulture);
                DateTime now = DateTime.Now;
                while (next < now)
                {
                    switch (trigger.Type)
                    {
                        case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_DAILY: next = next.AddDays(1); break;
                        case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_WEEKLY: next = next.AddDays(7 * Math.Max(1, (int)trigger.WeeksInterval)); break;
                        case _TASK_TRIGGER_TYPE2.TASK_TRIGGER_MONTHLY: next = next.AddMonths(1); break;
                        default: return DateTime.MinValue;
                    }
                }
                return next;
            }
        }

        public object Run(object parameters)
        {
            xml.SetAttributeValue("lastRunTime", DateTime.Now.ToString("s", CultureInfo.InvariantCulture));
            xml.Save(file);
            foreach (IExecAction action in Definition.Actions.Items)
            {
                string command = (action.Path ?? "").Trim('"');
                if (File.Exists(command))
                {
                    Process.Start(command, action.Arguments ?? "");
                }
            }
            return null;
        }
    }

    internal class TaskFolder : ITaskFolder
    {
        private readonly string directory;

        internal TaskFolder(string directory)
        {
            this.directory = directory;
        }

        private string Child(string path)
        {
            return Path.Combine(new[] { directory }.Concat(path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries)).ToArray());
        }

        public ITaskFolder GetFolder(string path)
        {
            string child = Child(path);
            if (!Directory.Exists(child))
            {
                throw new FileNotFoundException("The task folder does not exist.", path);
            }
            return new TaskFolder(child);
        }

        public ITaskFolder CreateFolder(string subFolderName, object sddl)
        {
            return new TaskFolder(Directory.CreateDirectory(Child(subFolderName)).FullName);
        }

        public void DeleteFolder(string subFolderName, int flags)
        {
            Directory.Delete(((TaskFolder)GetFolder(subFolderName)).directory);
        }

        public IRegisteredTask GetTask(string path)
        {
            string file = Child(path) + ".xml";
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("The task does not exist.", path);
            }
            return new RegisteredTask(file);
        }

        public void DeleteTask(string name, int flags)
        {
            string file = Child(name) + ".xml";
            if (!File.Exists(file))
            {
                throw new FileNotFoundException("The task does not exist.", name);
            }
            File.Delete(file);
        }

        public IRegisteredTask RegisterTaskDefinition(string path, ITaskDefinition definition, int flags, object userId, object password, _TASK_LOGON_TYPE logonType, object sddl)
        {
            string file = Child(path) + ".xml";
            ((TaskDefinition)definition).ToXml().Save(file);
            return new RegisteredTask(file);
        }
    }

    public class TaskSchedulerClass
    {
        private string root;

        public void Connect(object serverName, object user, object domain, object password)
        {
            root = Environment.GetEnvironmentVariable("LORRILIA_TASKS_PATH");
            if (string.IsNullOrEmpty(root))
            {
                root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "TaskScheduler");
            }
            Directory.CreateDirectory(root);
        }

        public ITaskDefinition NewTask(uint flags)
        {
            return new TaskDefinition();
        }

        public ITaskFolder GetFolder(string path)
        {
            if (root == null)
            {
                throw new InvalidOperationException("The task scheduler is not connected.");
            }
            return new TaskFolder(root).GetFolder(path);
        }
    }
}
