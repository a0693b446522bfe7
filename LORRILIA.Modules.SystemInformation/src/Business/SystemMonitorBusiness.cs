/*
 * Builds the system-monitor view from hardware event records and decides whether a system-monitor
 * alert is raised. GetInfo reads events from the hardware interface, or from a generated text file
 * when dummy events are enabled. ConvertSIOEvents turns them into coded messages, newest first.
 * Each message is flagged as read if the read log holds the same code and formatted time, and
 * GetAlert builds an alert from the unread ones. MarkEventAsRead appends the unread events to that
 * log and clears the registry alert value. Both text files store one event per line as a code and
 * a millisecond count separated by a space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Management;
using LORRILIA.Core;
using LORRILIA.Modules.SystemInformation;
using LORRILIA.Modules.SystemInformation.DataInterface;
using LORRILIA.Modules.SystemInformation.Entity;
using Microsoft.Win32;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.SystemInformation.Enumeration;
using LORRILIA.Core.Alerts;

namespace LORRILIA.Modules.SystemInformation.Business
{
    internal class SystemMonitorBusiness : MonitorAlertBusiness<SystemMonitorInfo>
    {
        private ISystemMonitorData systemData;
        /// <summary>
        /// Static, so every instance returns the same lock object from GetMyLock.
        /// </summary>
        private static object systemLock = new object();
        private const string SIOLogFileName = "SIOLog.txt";
        private const string DummySIOFileName = "dummySIO.txt";
        private const string SIODateFormat = "yyyy/MM/dd HH:mm:ss";

        private bool isDebugMode;
        private bool useDummyEvents;

        /// <summary>
        /// Both debug flags are read once here, so a later change to the debug settings does not
        /// reach an instance that already exists.
        /// </summary>
        public SystemMonitorBusiness(IDataFactory dataFactory)
            : base(dataFactory)
        {
            systemData = dataFactory.GetSystemData();
            DebugInfo debugInfo = new DebugMonitorBusiness(DataFactory).GetInformation();
            isDebugMode = debugInfo.SystemMonitorDebugMode;
            useDummyEvents = debugInfo.SystemMonitorDummyEvents;
        }

        protected override object GetMyLock()
        {
            return systemLock;
        }

        /// <summary>
        /// Chooses the event source: with dummy events it reads the dummy file, and generates and
        /// rereads it when empty; otherwise it queries the hardware only when HasSuperIO succeeds.
        /// If neither branch runs, Messages stays an empty list, so the registry alert value is
        /// cleared.
        /// </summary>
        protected override SystemMonitorInfo GetInfo()
        {
            SystemMonitorInfo result = new SystemMonitorInfo();
            result.Messages = new List<SIOCodeInfo>();

            if (useDummyEvents)
            {
                result.Messages = new List<SIOCodeInfo>();
                List<SIOEvent> events = ReadDummySIOFile();
                // A missing or unreadable file also yields an empty list, so the first call
                // creates the file.
                if (events.Count == 0)
                {
                    GenerateDummySIOFile();
                    events = ReadDummySIOFile();
                }
                result.Messages = ConvertSIOEvents(events);
            }
            else if(HasSuperIO())
            {
                systemData.ForceNewEventsRetrieval();
                List<SIOEvent> events = systemData.ReadSuperIOEvents();
                result.Messages = ConvertSIOEvents(events);
            }

            //Determine wheter an new event was read by the user.
            if (result.Messages != null)
            {
                // The read log is loaded once and searched for each message. A message counts as
                // read only when both its code and its formatted time string match a log entry.
                List<SIOEvent> readEvent = ReadSIOCodeLog();
                SIOEvent found = null;
                foreach (SIOCodeInfo message in result.Messages)
                {
                    found = readEvent.Find(m => m.Code == message.Code &&
                        StringHelper.Equals(Util.GetFormattedDate(m.Timestamp),message.Time));
                    message.WasRead = found != null;
                }
            }

            result.Alert = GetAlert(result);

            // With no messages at all, nothing is pending, so the stored alert value is reset.
            if (result.Messages != null && result.Messages.Count == 0)
            {
                ClearSystemMonitorAlertRegistry();
            }

            return result;
        }

        /// <summary>
        /// Considers unread messages only. The first unread message whose type is ERROR or higher
        /// wins; if there is none, the first WARNING is taken. The alert fields are constants, so
        /// only Type varies, and the result is null when nothing qualifies.
        /// </summary>
        public Alert GetAlert(SystemMonitorInfo smInfo)
        {
            Alert alert = null;
            if (smInfo.Messages != null)
            {
                List<SIOCodeInfo> nonReadMessages = smInfo.Messages.FindAll(sm => { return sm.WasRead == false; });
                //First, look for critical errors.
                SIOCodeInfo info = nonReadMessages.Find(sm => { return sm.Type >= SIOTypeEnum.ERROR; });
                //Nothing fatal was found, so look for non critical errors.
                if(info == null)
                    info = nonReadMessages.Find(sm => { return sm.Type == SIOTypeEnum.WARNING; });
                if (info != null)
                {
                    alert = new Alert();
                    alert.Id = "SystemMonitorPerformance";
                    alert.Title = "SystemMonitorTitle";
                    alert.Category = "SystemMonitorPerformance";
                    alert.Module = "systemMonitorScreen";
                    alert.Menu = "checkup";
                    alert.ImgToken = "systemMonitorAlert";
                    alert.RemindMeType = -1;
                    alert.TargetPipe = null;
                    alert.Ignored = false;
                    alert.Visible = true;

                    // ERROR and CATASTROPHIC_ERROR both map to "Critical", and WARNING maps to
                    // "NonCritical".
                    switch (info.Type)
                    {
                        case SIOTypeEnum.WARNING:
                            alert.Type = "NonCritical";
                            break;
                        case SIOTypeEnum.ERROR:
                        case SIOTypeEnum.CATASTROPHIC_ERROR:
                            alert.Type = "Critical";
                            break;
                    }
                    alert.Description = "SystemMonitorAlerts";
                }
            }

            return alert;

        }

        /// <summary>
        /// The code index is fetched through TryExecute with a null fallback, so a failure returns
        /// an empty list instead of throwing. Events whose code is not found in the index are
        /// dropped.
        /// </summary>
        private List<SIOCodeInfo> ConvertSIOEvents(List<SIOEvent> events)
        {
            Dictionary<string, SIOCodeInfo> index = ErrorHandler.getInstance().TryExecute(() => { return systemData.IndexSIOCodes(); }, null);
            List<SIOCodeInfo> convertedEvents = new List<SIOCodeInfo>();

            //Sorting all events by timestamp descending.
            events.Sort(delegate(SIOEvent obj1, SIOEvent obj2)
            {
                // Comparing obj2 to obj1 gives descending order, so the newest event comes first.
                // The caller's list is sorted in place.
                return obj2.Timestamp.CompareTo(obj1.Timestamp);
            });

            if (index != null)
            {
                SIOCodeInfo codeInfo = null;
                foreach (SIOEvent sioEvent in events)
                {
                    codeInfo = systemData.FindSIOCodeInfo(sioEvent.Code, index);

                    if (codeInfo != null)
                    {
                        // Time holds the formatted timestamp, and the read log is later matched
                        // against this string.
                        codeInfo.Time = Util.GetFormattedDate(sioEvent.Timestamp);
                        convertedEvents.Add(codeInfo);
                    }
                }
            }
            return convertedEvents;
        }

        public override bool IsValid()
        {
            return base.IsValid() && HasSuperIO();
        }

        /// <summary>
        /// Debug mode reports the interface as present without touching WMI. Otherwise, creating
        /// the management class for the WMI class name succeeds only if that class exists. A
        /// ManagementException is logged, and the method returns false.
        /// </summary>
        public bool HasSuperIO()
        {
            if (isDebugMode)
                return true;

            bool hasSuperIO = false;
            try
            {
                ManagementClass mc = new ManagementClass(@"root\WMI", "NuvHsiInterface", null);
                if (mc.Methods != null)
                    hasSuperIO = true;
            }
            catch (ManagementException e)
            {
                Logger.getInstance().error("NuvHsiInterface class not found, no super io.", e);
            }
            return hasSuperIO;
        }

        public override CustomFlagsEnum GetFlag()
        {
            return CustomFlagsEnum.Checkup_ShowSystemMonitor;
        }

        /// <summary>
        /// Marks the alert as new when no existing alert has the same Id. The alert is returned
        /// unless an existing alert with that Id has a RemindMeType above -1; GetAlert itself sets
        /// -1.
        /// </summary>
        public override Alert GetMainAlert(System.Collections.Generic.List<LORRILIA.Core.Alerts.Alert> alerts, SystemMonitorInfo result)
        {
            Alert alert = null;
            if (result != null && result.Alert != null && alerts != null)
            {
                if (!alerts.Any(a => a.Id == result.Alert.Id))
                    result.Alert.IsNewAlert = true;
                if (!alerts.Any(a => a.RemindMeType > -1 && a.Id == result.Alert.Id))
                    alert = result.Alert;
            }
            return alert;
        }

        #region Private Methods

        /// <summary>
        /// Takes the current information, flags every unread message as read, appends those
        /// messages to the read log, and clears the registry alert value. The next GetInfo then
        /// finds them in the log.
        /// </summary>
        public void MarkEventAsRead()
        {
            SystemMonitorInfo info = this.GetInformation(false);
            if (info.Messages != null)
            {
                List<SIOCodeInfo> notReadEvents = info.Messages.FindAll(m => { return m.WasRead == false; });
                notReadEvents.ForEach(
                    delegate(SIOCodeInfo sioCode)
                    {
                        sioCode.WasRead = true;
                    }
                );
                LogReadSIOEvent(notReadEvents);
                ClearSystemMonitorAlertRegistry();
            }
        }
        
        /// <summary>
        /// Opens the module's key under LocalMachine for writing. If the key is missing, each level
        /// of the path is created under SOFTWARE before the alert value is set to an empty string.
        /// </summary>
        private static void ClearSystemMonitorAlertRegistry()
        {
            const string systemMonitorKeyPath = @"SOFTWARE\Evritra\Evritra Solution Center\System Monitor";
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(systemMonitorKeyPath, true)
                                    ?? Registry.LocalMachine.OpenSubKey("SOFTWARE", true)
                                    .CreateSubKey("Evritra", RegistryKeyPermissionCheck.ReadWriteSubTree)
                                    .CreateSubKey("Evritra Solution Center", RegistryKeyPermissionCheck.ReadWriteSubTree)   
                                    .CreateSubKey("System Monitor", RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                rk.SetValue("SystemMonitorAlert", "", RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Appends random events to the dummy file, one per line as "code milliseconds". The codes
        /// come from the XML list plus one fixed extra code.
        /// </summary>
        private void GenerateDummySIOFile()
        {
            int numberOfEvents = 10;
            DateTime epoch = new DateTime(2014, 1, 1);
            // The span in seconds from the fixed epoch to today. Each event time is the epoch plus
            // a random number of seconds within that span, so all times fall between the epoch and
            // today.
            int seconds = Convert.ToInt32((DateTime.Today - epoch).TotalSeconds);
            List<String> codes = GetListOfCodes();
            Random random = new Random();
            codes.Add("D324");
            string finalCode = "";
            using (StreamWriter writer = new StreamWriter(Path.Combine(Util.ProgramDataLORRILIAPath, DummySIOFileName), true))
            {
                foreach (String code in codes)
                {
                    // The bound random.Next(10)+1 is drawn again on every pass. The first pass
                    // always runs because the bound is at least 1, and i never passes 9, so each
                    // code writes between 1 and 10 lines.
                    for (int i = 0; i < random.Next(numberOfEvents) + 1; i++)
                    {
                        // Each underscore becomes a random digit from 0 to 8, because Next(9)
                        // excludes 9.
                        if (code.Contains("_"))
                            finalCode = code.Replace("_", random.Next(9).ToString());
                        else
                            finalCode = code;

                        try
                        {
                            // Ticks divided by TicksPerMillisecond (10,000) stores milliseconds.
                            // For example, 20,000 ticks is written as 2.
                            writer.WriteLine(finalCode + " " + (epoch.AddSeconds(random.Next(seconds)).Ticks / TimeSpan.TicksPerMillisecond));
                        }
                        catch (IOException e)
                        {
                            Logger.getInstance().error("Could not write to dummy SIO file. Reason:", e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lines with fewer than two space-separated fields are skipped. A missing file or a bad
        /// number ends reading through ErrorHandler, and the events parsed so far are returned.
        /// </summary>
        private List<SIOEvent> ReadDummySIOFile()
        {
            List<SIOEvent> siosInfos = new List<SIOEvent>();

            try
            {
                using (StreamReader reader = new StreamReader(Path.Combine(Util.ProgramDataLORRILIAPath, DummySIOFileName)))
                {
                    while (!reader.EndOfStream)
                    {
                        String line = reader.ReadLine();
                        String[] splittedLine = line.Split(' ');
                        if (splittedLine.Length > 1)
                        {
                            SIOEvent ioInfo = new SIOEvent();
                            ioInfo.Code = splittedLine[0];
                            // Reverses the writer's conversion: a stored 2 becomes 2 × 10,000 =
                            // 20,000 ticks.
                            ioInfo.Timestamp = new DateTime(Convert.ToInt64(splittedLine[1]) * TimeSpan.TicksPerMillisecond);
                            siosInfos.Add(ioInfo);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
            }

            return siosInfos;
        }
        

        /// <summary>
        /// Collects the code attribute of every item element under the codes root. If loading or
        /// reading fails, the error is logged and the codes gathered so far are returned, which may
        /// be none.
        /// </summary>
        private List<String> GetListOfCodes()
        {
            XmlDocument doc = new XmlDocument();
            List<String> items = new List<String>();
            try
            {
                doc.Load(Path.Combine(Util.LORRILIAAppPath, "SuperIOCodes.xml"));
                XmlNodeList nodeList = doc.SelectNodes("codes/item");
                foreach (XmlNode node in nodeList)
                {
                    items.Add(node.Attributes["code"].Value);
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().error("Could not read", "SuperIOCodes.xml", "reason:", ex);
            }
            return items;
        }

        /// <summary>
        /// Writes only entries flagged WasRead, parsing each Time string with the default
        /// time-stamp format in the invariant culture. An entry that cannot be parsed is logged and
        /// skipped, and the other entries are still written.
        /// </summary>
        private void LogReadSIOEvent(List<SIOCodeInfo> codeInfoList)
        {
            try
            {
                using (StreamWriter writer = new StreamWriter(Path.Combine(Util.ProgramDataLORRILIAPath, SIOLogFileName), true))
                {
                    DateTime timeStamp = default(DateTime);
                    foreach (SIOCodeInfo codeInfo in codeInfoList)
                    {
                        if (codeInfo.WasRead)
                        {
                            try
                            {
                                timeStamp = DateTime.ParseExact(codeInfo.Time, Util.DEFAULT_TIME_STAMP, System.Globalization.CultureInfo.InvariantCulture);
                            }
                            catch (ArgumentException e)
                            {
                                Logger.getInstance().error("Couldn't parse date & time from", SIOLogFileName, ". Reason:", e);
                                continue;
                            }
                            catch (FormatException e)
                            {
                                Logger.getInstance().error("Couldn't parse date & time from", SIOLogFileName, ". Reason:", e);
                                continue;
                            }

                            try
                            {
                                // Same line layout as the dummy file, so ReadSIOCodeLog can parse
                                // both in one way.
                                writer.WriteLine(codeInfo.Code + " " + timeStamp.Ticks/TimeSpan.TicksPerMillisecond);
                            }
                            catch (IOException e)
                            {
                                Logger.getInstance().error("Could not write to SIO log file. Reason:", e);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().error(ex);
            }
        }

        /// <summary>
        /// A missing log means nothing has been read yet, so an empty list is returned. Parse
        /// failures go to ErrorHandler, and the entries read before the failure are kept.
        /// </summary>
        private List<SIOEvent> ReadSIOCodeLog()
        {
            List<SIOEvent> sioEvent = new List<SIOEvent>();
            try
            {
                String filePath = Path.Combine(Util.ProgramDataLORRILIAPath, SIOLogFileName);
                if (File.Exists(filePath))
                {
                    using (StreamReader reader = new StreamReader(filePath))
                    {
                        while (!reader.EndOfStream)
                        {
                            String line = reader.ReadLine();
                            String[] splittedLine = line.Split(' ');
                            SIOEvent newEvent = null;
                            if (splittedLine.Length > 1)
                            {
                                newEvent = new SIOEvent();
                                newEvent.Code = splittedLine[0];
                                newEvent.Timestamp = new DateTime(Convert.ToInt64(splittedLine[1]) * TimeSpan.TicksPerMillisecond);
                                sioEvent.Add(newEvent);
                            }
                        }
                    }
                }                
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }

            return sioEvent;
        }

        #endregion
    }
}
