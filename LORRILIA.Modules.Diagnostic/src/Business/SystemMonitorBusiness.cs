/*
 * Builds the system monitor result from hardware event records and decides whether they raise an
 * alert. The records come from a generated dummy file in dummy mode, or from the system data
 * source when the WMI class is present. ConvertSIOEvents sorts the events newest first and maps
 * each code to its code info. GetInfo then marks each message read or unread by matching it
 * against a local read log, and derives one alert from the unread messages. MarkEventAsRead
 * appends the unread messages to that log and resets a registry value, so the next GetInfo reports
 * them as read. The read log and the dummy file share one line format: a code, a space, then the
 * DateTime tick count divided into milliseconds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Xml;
using LORRILIA.Core;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Diagnostic.DataInterface;
using LORRILIA.Modules.Diagnostic.Entity;
using Microsoft.Win32;

namespace LORRILIA.Modules.Diagnostic.Business
{
    /// <summary>
    /// Feeds the generic monitor/alert base with SystemMonitorInfo; the base class calls GetInfo,
    /// GetAlert-related overrides and GetMyLock.
    /// </summary>
    internal class SystemMonitorBusiness : MonitorAlertBusiness<SystemMonitorInfo> 
    {
        private const string SIOLogFileName = "SIOLog.txt";
        private const string DummySIOFileName = "dummySIO.txt";
        private const string SIODateFormat = "yyyy/MM/dd HH:mm:ss";

        /// <summary>
        /// Static, so every instance of this class shares one lock object through GetMyLock.
        /// </summary>
        private static object systemLock = new Object();
        private ISystemMonitorData systemData;
        private bool isDebugMode;
        private bool useDummyEvents; //Dummy events to run without SuperIO
        
        
        /// <summary>
        /// Both debug flags are read once here, so a change to the debug settings takes effect only
        /// for instances created afterwards.
        /// </summary>
        public SystemMonitorBusiness(IDataFactory dataFactory) : base(dataFactory)
        {
            systemData = dataFactory.GetSystemData();
            DebugInfo debug = new DebugMonitorBusiness(DataFactory).GetInformation();
            this.isDebugMode = debug.SystemMonitorDebugMode;
            this.useDummyEvents = debug.SystemMonitorDummyEvents;
        }

       

        
        protected override object GetMyLock()
        {
            return systemLock;
        }

        /// <summary>
        /// Dummy mode wins over real hardware: when useDummyEvents is set, the WMI check and the
        /// data source are never consulted.
        /// </summary>
        protected override SystemMonitorInfo GetInfo()
        {
            SystemMonitorInfo info = new SystemMonitorInfo();
            info.Messages = new List<SIOCodeInfo>();

            if (this.useDummyEvents)
            {
                info.Messages = new List<SIOCodeInfo>();
                List<SIOEvent> events = ReadDummySIOFile(); 
                // An absent or empty dummy file reads as zero events, so one is generated and read
                // back once.
                if (events.Count == 0)
                {
                    GenerateDummySIOFile();
                    events = ReadDummySIOFile();
                }
                info.Messages = ConvertSIOEvents(events);
            }
            else if (this.HasSuperIO())
            {
                // New events are retrieved before reading, so ReadSuperIOEvents returns the
                // freshly fetched set.
                systemData.ForceNewEventsRetrieval();
                List<SIOEvent> allEvents = systemData.ReadSuperIOEvents();
                info.Messages = ConvertSIOEvents(allEvents);
            }

            if (info.Messages != null)
            {
                // A message counts as read when the log holds the same code with a timestamp that
                // formats to the same text. Example: code D1 at a given second matches a logged D1
                // whose milliseconds format to that second, even if the milliseconds differ below
                // the format's precision.
                List<SIOEvent> readEvents = ReadSIOCodeLog();
                SIOEvent ev = null;
                foreach (var codeInfo in info.Messages)
                {
                    ev = readEvents.Find(o => o.Code == codeInfo.Code && StringHelper.Equals(Util.GetFormattedDate(o.Timestamp), codeInfo.Time));
                    codeInfo.WasRead = (ev != null);
                }
            }

            info.Alert = GetAlert(info);

            // Only an empty list resets the registry alert value; a list whose messages are all
            // read keeps it.
            if(info.Messages != null && info.Messages.Count ==0)
            {
                ClearSystemMonitorAlertRegistry();
            }

            return info;
        }

        /// <summary>
        /// Chooses the first unread message whose Type is ERROR or higher, falling back to the
        /// first unread WARNING. The messages are sorted newest first, so the newest qualifying one
        /// is chosen. The comparison uses the enum's integer values, so the order of SIOTypeEnum
        /// members decides what counts as an error.
        /// </summary>
        public Alert GetAlert(SystemMonitorInfo smInfo)
        {
            Alert alert = null;
            if (smInfo.Messages != null)
            {
                List<SIOCodeInfo> unreadMessages = smInfo.Messages.FindAll(sm => sm.WasRead == false);
                SIOCodeInfo message = unreadMessages.Find(sm => (int)sm.Type >= (int)SIOTypeEnum.ERROR);
                if (message == null)
                {
                    message = unreadMessages.Find(sm => sm.Type == SIOTypeEnum.WARNING);
                }
                if (message != null)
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

                    // Only the three listed types set alert.Type; any other type at or above ERROR
                    // leaves it unassigned.
                    switch (message.Type)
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
        /// Returns an empty list when indexing the code table fails, because TryExecute yields null
        /// and the loop is skipped.
        /// </summary>
        private List<SIOCodeInfo> ConvertSIOEvents(List<SIOEvent> events)
        {
            Dictionary<string, SIOCodeInfo> codes = ErrorHandler.getInstance().TryExecute(() => systemData.IndexSIOCodes(), null);
            List<SIOCodeInfo> codeInfoList = new List<SIOCodeInfo>();
            // Sorts the caller's list in place, descending by timestamp, so later lookups see
            // newest events first.
            events.Sort((obj1, obj2) => obj2.Timestamp.CompareTo(obj1.Timestamp));
            if (codes != null)
            {
                SIOCodeInfo codeInfo = null;
                foreach (SIOEvent ev in events)
                {
                    codeInfo = systemData.FindSIOCodeInfo(ev.Code, codes);
                    // Events whose code has no entry in the indexed table are dropped from the
                    // result.
                    if (codeInfo != null)
                    {
                        codeInfo.Time = Util.GetFormattedDate(ev.Timestamp);
                        codeInfoList.Add(codeInfo);
                    }
                }
            }
            return codeInfoList;
        }

        /// <summary>
        /// Debug mode makes HasSuperIO return true, so this then depends only on the base check.
        /// </summary>
        public override bool IsValid()
        {
            return base.IsValid() && this.HasSuperIO();
        }

        /// <summary>
        /// Reading Methods forces WMI to bind the class; a missing class throws
        /// ManagementException, which is logged and reported as false.
        /// </summary>
        public bool HasSuperIO()
        {
            if (isDebugMode)
            {
                return true;
            }
            bool foundClass = false;
            try
            {
                ManagementClass nuvHsiClass = new ManagementClass(@"root\WMI", "NuvHsiInterface", null);
                if (nuvHsiClass.Methods != null)
                {
                    foundClass = true;
                }
            }
            catch (ManagementException ex)
            {
                Logger.getInstance().error("NuvHsiInterface class not found, no super io.", ex);
            }
            return foundClass;
        }

        public override CustomFlags GetFlag()
        {
            return CustomFlags.Checkup_ShowSystemMonitor;
        }

        /// <summary>
        /// Flags the alert as new when no existing alert has its Id. It is returned as the main
        /// alert unless an existing alert with the same Id has RemindMeType above -1. Example: an
        /// existing alert with this Id and RemindMeType 2 suppresses it, and RemindMeType -1 does
        /// not. With a null result, alert or alert list, null is returned.
        /// </summary>
        public override Alert GetMainAlert(List<Alert> alerts, SystemMonitorInfo result)
        {
            Alert mainAlert = null;
            if (result != null && result.Alert != null && alerts != null)
            {
                if (!alerts.Any(a => a.Id == result.Alert.Id))
                {
                    result.Alert.IsNewAlert = true;
                }

                if (!alerts.Any(a => a.RemindMeType > -1 && a.Id == result.Alert.Id))
                {
                    mainAlert = result.Alert;
                }
            }

            return mainAlert;
        }

        /// <summary>
        /// Collects the code attribute of every codes/item node in the XML file under the
        /// application path. On any failure the codes gathered so far are returned, possibly none.
        /// </summary>
        private List<string> GetListOfCodes()
        {
            XmlDocument doc = new XmlDocument();
            List<string> codeList = new List<string>();
            try
            {
                doc.Load(Path.Combine(Util.LORRILIAAppPath, "SuperIOCodes.xml"));
                XmlNodeList nodes = doc.SelectNodes("codes/item");
                foreach (XmlNode xmlNode in nodes)
                {
                    codeList.Add(xmlNode.Attributes["code"].Value);
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().error(new object[] { "Could not read", "SuperIOCodes.xml", "reason:", ex });
            }

            return codeList;
        }

        /// <summary>
        /// Appends to the read log in the program data folder. Only entries with WasRead set are
        /// written, as the code plus milliseconds. Example: 635,000,000,000,000,000 ticks are
        /// written as 63,500,000,000,000.
        /// </summary>
        private void LogReadSIOEvent(List<SIOCodeInfo> codeInfoList)
        {
            try
            {
                using (StreamWriter sw = new StreamWriter(Path.Combine(Util.ProgramDataLORRILIAPath, SIOLogFileName), true))
                {
                    DateTime eventTimestamp = new DateTime();
                    foreach (SIOCodeInfo ci in codeInfoList)
                    {
                        if (ci.WasRead)
                        {
                            try
                            {
                                // Time must be in Util.DEFAULT_TIME_STAMP format; an entry that
                                // does not parse is logged and skipped, and the rest are still
                                // written.
                                eventTimestamp = DateTime.ParseExact(ci.Time, Util.DEFAULT_TIME_STAMP, CultureInfo.InvariantCulture);
                            }
                            catch (ArgumentException ex)
                            {
                                Logger.getInstance().error(new object[] { "Couldn't parse date & time from", SIOLogFileName, ". Reason:", ex });
                                continue;
                            }
                            catch (FormatException exF)
                            {
                                Logger.getInstance().error(new object[] { "Couldn't parse date & time from", SIOLogFileName, ". Reason:", exF });
                                continue;
                            }

                            try
                            {
                                sw.WriteLine(ci.Code + " " + eventTimestamp.Ticks / TimeSpan.TicksPerMillisecond);
                            }
                            catch (IOException ex)
                            {
                                Logger.getInstance().error(new object[] { "Could not write to SIO log file. Reason:", ex });
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().error(new object[] { ex });
            }
        }

        /// <summary>
        /// A missing log gives an empty list. Lines with fewer than two space-separated parts are
        /// skipped. A non-numeric second part throws, which ends reading with the events collected
        /// so far.
        /// </summary>
        private List<SIOEvent> ReadSIOCodeLog()
        {
            List<SIOEvent> events = new List<SIOEvent>();
            string[] sioParts;
            try
            {
                string filePath = Path.Combine(Util.ProgramDataLORRILIAPath, SIOLogFileName);
                if (File.Exists(filePath))
                {
                    using (StreamReader sr = new StreamReader(filePath))
                    {
                        while (!sr.EndOfStream)
                        {
                            string line = sr.ReadLine();
                            sioParts = line.Split(' ');
                            if (sioParts.Length > 1)
                            {
                                SIOEvent ev = new SIOEvent();
                                ev.Code = sioParts[0];
                                ev.Timestamp = new DateTime(Convert.ToInt64(sioParts[1]) * TimeSpan.TicksPerMillisecond);
                                events.Add(ev);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
            return events;
        }

        /// <summary>
        /// Messages are set to read before logging, because LogReadSIOEvent writes only entries
        /// whose WasRead is true.
        /// </summary>
        public void MarkEventAsRead()
        {
            SystemMonitorInfo smInfo = GetInformation(false);
            if(smInfo.Messages != null)
            {
                List<SIOCodeInfo> unreadEvents = smInfo.Messages.FindAll(m => m.WasRead == false);
                unreadEvents.ForEach(sioCode => sioCode.WasRead = true);
                LogReadSIOEvent(unreadEvents);
                ClearSystemMonitorAlertRegistry();
            }
        }

        /// <summary>
        /// Opens the key under HKLM for writing, creating the three nested subkeys when it is
        /// missing, then stores an empty string in SystemMonitorAlert. Writing under HKLM needs
        /// write access to that hive.
        /// </summary>
        private static void ClearSystemMonitorAlertRegistry()
        {
            using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evritra\Evritra Solution Center\System Monitor", true)
                              ?? Registry.LocalMachine.OpenSubKey(@"SOFTWARE", true).CreateSubKey("Evritra", RegistryKeyPermissionCheck.ReadWriteSubTree)
                                                                  .CreateSubKey("Evritra Solution Center", RegistryKeyPermissionCheck.ReadWriteSubTree)
                                                                  .CreateSubKey("System Monitor", RegistryKeyPermissionCheck.ReadWriteSubTree))
                rk.SetValue("SystemMonitorAlert", "", RegistryValueKind.String);
        }




        /// <summary>
        /// Appends random events to the dummy file: each code from the XML list, plus one extra
        /// test code, gets up to ten lines. Each line carries a random second between a fixed start
        /// and today.
        /// </summary>
        private void GenerateDummySIOFile()
        {
            int maxCodeOccurrence = 10;
            DateTime initialDate = new DateTime(2014, 1, 1);
            int totalSeconds = Convert.ToInt32((DateTime.Today - initialDate).TotalSeconds);
            List<string> superIOCodesList = GetListOfCodes();
            Random random = new Random();
            superIOCodesList.Add("D324"); // For Tests
            String code = "";
            StreamWriter sw;
            using (sw = new StreamWriter(Path.Combine(Util.ProgramDataLORRILIAPath, DummySIOFileName), true))
            {
                foreach (String rawCode in superIOCodesList)
                {
                    // The bound random.Next(maxCodeOccurrence) + 1 is redrawn on every pass, so
                    // the number of lines per code varies and is at most 10.
                    for (int occ = 0; occ < random.Next(maxCodeOccurrence) + 1; occ++)
                    {
                        // Every underscore in a code gets the same digit, since Replace runs once
                        // with a single drawn value.
                        if (rawCode.Contains("_"))
                        {
                            //substitute the _ with a random digit between 0-8
                            code = rawCode.Replace("_", random.Next(9).ToString());
                        }
                        else
                        {
                            code = rawCode;
                        }
                        try
                        {
                            sw.WriteLine(code + " " + initialDate.AddSeconds(random.Next(totalSeconds)).Ticks / TimeSpan.TicksPerMillisecond);
                        }
                        catch (IOException ex)
                        {
                            Logger.getInstance().error(new object[] { "Could not write to dummy SIO file. Reason:", ex });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A missing dummy file throws inside the try and yields an empty list, which makes GetInfo
        /// generate the file.
        /// </summary>
        private List<SIOEvent> ReadDummySIOFile()
        {
            List<SIOEvent> events = new List<SIOEvent>();
            String[] sioParts;
            try
            {
                using (StreamReader sr = new StreamReader(Path.Combine(Util.ProgramDataLORRILIAPath, DummySIOFileName)))
                {
                    while (!sr.EndOfStream)
                    {
                        string line = sr.ReadLine();
                        sioParts = line.Split(' ');
                        if (sioParts.Length > 1)
                        {
                            SIOEvent ev = new SIOEvent();
                            ev.Code = sioParts[0];
                            ev.Timestamp = new DateTime(Convert.ToInt64(sioParts[1]) * TimeSpan.TicksPerMillisecond);
                            events.Add(ev);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
            return events;
        }
    }
}
