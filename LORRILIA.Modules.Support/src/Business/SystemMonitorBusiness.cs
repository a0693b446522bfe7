/*
 * Builds the system monitor state from hardware event codes. GetInfo reads raw events either from
 * a generated dummy file or, when the WMI hardware class exists, from the data layer. It converts
 * them into described codes sorted newest first, then flags each one as read when the same code
 * and formatted timestamp appear in a local read log. GetAlert raises one alert for unread events.
 * MarkEventAsRead appends unread events to that log and clears a registry alert flag, so later
 * GetInfo calls treat them as read. The debug and dummy-event switches are fixed at construction,
 * and every instance shares one static lock object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Xml;
using LORRILIA.Core;
using System.Globalization;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using Microsoft.Win32;
using LORRILIA.Modules.Support.Entity;
using System.Linq;
using LORRILIA.Modules.Support.DataInterface;

namespace LORRILIA.Modules.Support.Business
{
    internal class SystemMonitorBusiness : MonitorAlertBusiness<SystemMonitorInfo>
    {

        /// <summary>
        /// Read log in the program data folder; each line is a code, a space, and the event time as
        /// DateTime ticks divided by TicksPerMillisecond.
        /// </summary>
        private const string SIOLogFileName = "SIOLog.txt";
        /// <summary>
        /// Dummy event file in the same line format, read only when dummy events are switched on.
        /// </summary>
        private const string DummySIOFileName = "dummySIO.txt";
        private const string SIODateFormat = "yyyy/MM/dd HH:mm:ss";

        private ISystemMonitorData systemData;
        private bool isDebugMode;
        private bool useDummyEvents;

        /// <summary>
        /// Static, so every instance of this class returns the same object from GetMyLock.
        /// </summary>
        private static object systemLock = new object();


        /// <summary>
        /// The debug switches are read once here, so an instance keeps the same debug and
        /// dummy-event behaviour for its whole lifetime.
        /// </summary>
        public SystemMonitorBusiness(IDataFactory dataFactory) : base(dataFactory)
        {
            this.systemData = dataFactory.GetSystemData();
            var debugBusiness = new DebugMonitorBusiness(this.DataFactory);
            var debugInformation = debugBusiness.GetInformation();
            this.isDebugMode = debugInformation.SystemMonitorDebugMode;
            this.useDummyEvents = debugInformation.SystemMonitorDummyEvents;
        }

        protected override object GetMyLock()
        {
            return systemLock;
        }

        /// <summary>
        /// Messages starts as an empty list. When neither dummy events nor the hardware class is
        /// available it stays empty, so GetAlert returns null and the registry alert flag is
        /// cleared on that call.
        /// </summary>
        protected override SystemMonitorInfo GetInfo( )
        {
            SystemMonitorInfo systemMonitorInformation = new SystemMonitorInfo();
            systemMonitorInformation.Messages = new List<SIOCodeInfo>();

            if ( useDummyEvents == true )
            {
                systemMonitorInformation.Messages = new List<SIOCodeInfo>();
                List<SIOEvent> events = ReadDummySIOFile();
                // An empty result, which includes a missing dummy file, triggers generation and a
                // second read; generation appends to the file rather than replacing it.
                if ( events.Count == 0 )
                {
                    GenerateDummySIOFile();
                    events = ReadDummySIOFile();
                }

                systemMonitorInformation.Messages = ConvertSIOEvents( events );
            }
            else if ( HasSuperIO() )
            {
                systemData.ForceNewEventsRetrieval( );
                List<SIOEvent> events = systemData.ReadSuperIOEvents();

                systemMonitorInformation.Messages = ConvertSIOEvents(events);
            }
            
            if ( systemMonitorInformation.Messages != null )
            {
                // The read log is loaded once and searched for each message. A message counts as
                // read when a log entry has the same code and its timestamp formats to the same
                // string as the message's Time, which ConvertSIOEvents set with the same
                // formatter.
                List<SIOEvent> lorriliaSIOEvents = ReadSIOCodeLog();
                SIOEvent foundEvent = null;
                foreach ( SIOCodeInfo codeInfo in systemMonitorInformation.Messages )
                {
                    foundEvent = lorriliaSIOEvents.Find( o => o.Code == codeInfo.Code && StringHelper.Equals( Util.GetFormattedDate( o.Timestamp ), codeInfo.Time ) );
                    codeInfo.WasRead = ( foundEvent != null );
                }
            }
            
            // Must come after WasRead is set, because GetAlert looks only at unread messages.
            systemMonitorInformation.Alert = this.GetAlert(systemMonitorInformation);

            if ( systemMonitorInformation.Messages != null && systemMonitorInformation.Messages.Count == 0 )
            {
                // No events: clear the system monitor alert flag.
                ClearSystemMonitorAlertRegistry();
            }
            return systemMonitorInformation;
        }

        /// <summary>
        /// Only unread messages count. An unread message whose Type converts to 2 or more takes
        /// priority; otherwise the first unread WARNING is used. With no match the result is null.
        /// </summary>
        public Alert GetAlert(SystemMonitorInfo smInfo)
        {
            Alert result = null;

            if (smInfo.Messages != null)
            {
                List<SIOCodeInfo> unreadEvents = smInfo.Messages.FindAll(sm => sm.WasRead == false);

                SIOCodeInfo warning = unreadEvents.Find(sm => (int) sm.Type >= 2);
                if (warning == null)
                {
                    warning = unreadEvents.Find(sm => sm.Type == SIOTypeEnum.WARNING);
                }

                if (warning != null)
                {
                    result = new Alert();
                    result.Id = "SystemMonitorPerformance";
                    result.Title = "SystemMonitorTitle";
                    result.Category = "SystemMonitorPerformance";
                    result.Module = "systemMonitorScreen";
                    result.Menu = "checkup";
                    result.ImgToken = "systemMonitorAlert";
                    // -1 does not pass the RemindMeType > -1 test that GetMainAlert applies to
                    // existing alerts.
                    result.RemindMeType = -1;
                    result.TargetPipe = null;
                    result.Ignored = false;
                    result.Visible = true;

                    // A type found by the first search but not listed in a case leaves Type unset.
                    switch (warning.Type)
                    {
                        case SIOTypeEnum.WARNING:
                            result.Type = "NonCritical";
                            break;

                        case SIOTypeEnum.ERROR:
                        case SIOTypeEnum.CATASTROPHIC_ERROR:
                            result.Type = "Critical";
                            break;
                    }

                    result.Description = "SystemMonitorAlerts";
                }
            }
            return result;
        }

        /// <summary>
        /// Sorts the caller's list in place, newest first, then replaces each event with its
        /// description from the code index, stamped with the event's formatted time. Events with no
        /// description are dropped, and a null index gives an empty list.
        /// </summary>
        private List<SIOCodeInfo> ConvertSIOEvents(List<SIOEvent> events)
        {
            Dictionary<string, SIOCodeInfo> sioIndex = ErrorHandler.getInstance().TryExecute(() => systemData.IndexSIOCodes(), null);
            List<SIOCodeInfo> codes = new List<SIOCodeInfo>();

            // Comparing obj2 with obj1 reverses the usual order, so the newest timestamp comes
            // first.
            events.Sort((obj1, obj2) => obj2.Timestamp.CompareTo(obj1.Timestamp));

            if ( sioIndex != null )
            {
                SIOCodeInfo sioInfo = null;
                foreach (SIOEvent sioEvent in events)
                {
                    sioInfo = systemData.FindSIOCodeInfo( sioEvent.Code, sioIndex );
                    if (sioInfo != null)
                    {
                        sioInfo.Time = Util.GetFormattedDate(sioEvent.Timestamp);
                        codes.Add(sioInfo);
                    }
                }
            }

            return codes;
        }

        /// <summary>
        /// In debug mode HasSuperIO is true, so validity then rests only on the base check.
        /// </summary>
        public override bool IsValid()
        {
            return base.IsValid() && HasSuperIO();
        }

        /// <summary>
        /// Debug mode skips the WMI lookup. Otherwise reading Methods makes WMI bind to the class
        /// in the root\WMI namespace; a missing class raises ManagementException, which is logged
        /// and gives false. Other exception types are not caught here.
        /// </summary>
        public bool HasSuperIO()
        {
            if (isDebugMode)
            {
                return true;
            }

            bool hasSuperIO = false;

            try
            {
                // WMI test
                ManagementClass theClass = new ManagementClass("root\\WMI", "NuvHsiInterface", null );

                if (theClass.Methods != null)
                {
                    hasSuperIO = true;
                }
            }
            catch(ManagementException ex)
            {
                Logger.getInstance().error("NuvHsiInterface class not found, no super io.", ex);                
            }

            return hasSuperIO;
        }

        public override CustomFlags GetFlag()
        {
            return CustomFlags.Checkup_ShowSystemMonitor;
        }

        /// <summary>
        /// IsNewAlert is set when no existing alert shares this Id. The alert is returned only when
        /// no existing alert with this Id has RemindMeType above -1. A null alerts list, result or
        /// result alert gives null.
        /// </summary>
        public override Alert GetMainAlert(System.Collections.Generic.List<Alert> alerts, SystemMonitorInfo result)
        {
            Alert systemMonitorAlert = null;
            if (result != null && result.Alert != null && alerts != null)
            {
                if ((from a in alerts where a.Id == result.Alert.Id select a).Any() == false)
                {
                    result.Alert.IsNewAlert = true;
                }
                if ((from a in alerts where a.RemindMeType > -1 && a.Id == result.Alert.Id select a).Any() == false)
                {
                    systemMonitorAlert = result.Alert;
                }
            }
            return systemMonitorAlert;
        }

        /// <summary>
        /// Collects the code attribute of each item element under the codes root of the XML in the
        /// application folder. Any failure, such as a missing file or an item without a code
        /// attribute, is logged, and the codes gathered before it are returned.
        /// </summary>
        private List<string> GetListOfCodes()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            xmlDoc.XmlResolver = null;
            List<string> codes = new List<string>();

            try
            {
                xmlDoc.Load(Path.Combine(Util.LORRILIAAppPath, "SuperIOCodes.xml"));

                XmlNodeList registerNodes = xmlDoc.SelectNodes("codes/item");

                foreach (XmlNode node in registerNodes)
                {
                    codes.Add(node.Attributes["code"].Value);
                }
            }
            catch (Exception exception)
            {
                Logger.getInstance().error("Could not read", "SuperIOCodes.xml", "reason:", exception);
            }

            return codes;
        }

        /// <summary>
        /// Appends one line per message whose WasRead is true; others are skipped. A Time that does
        /// not parse with Util.DEFAULT_TIME_STAMP skips only that message. A failed write is logged
        /// and the loop goes on. Failures such as opening the file are logged by the outer catch.
        /// </summary>
        private void LogReadSIOEvent(List<SIOCodeInfo> codeInfoList)
        {
            try
            {
                string filePath = Path.Combine(Util.ProgramDataLORRILIAPath, SIOLogFileName);            
                using (StreamWriter sw = new StreamWriter(filePath, true))
                {
                    DateTime siodt = default(DateTime);

                    foreach (SIOCodeInfo codeInfo in codeInfoList)
                    {
                        if (codeInfo.WasRead == true)
                        {
                            try
                            {
                                siodt = DateTime.ParseExact(codeInfo.Time, Util.DEFAULT_TIME_STAMP, CultureInfo.InvariantCulture);
                            }
                            catch(ArgumentException exception)
                            {
                                Logger.getInstance().error("Couldn't parse date & time from", SIOLogFileName, ". Reason:", exception);
                                continue;
                            }
                            catch(FormatException exception)
                            {
                                Logger.getInstance().error("Couldn't parse date & time from", SIOLogFileName, ". Reason:", exception);
                                continue;
                            }
                            try
                            {
                                // Stored as milliseconds: ticks 12,345,678 become 1234, and
                                // ReadSIOCodeLog turns that back into 12,340,000 ticks, so
                                // sub-millisecond parts are dropped.
                                sw.WriteLine(codeInfo.Code + " " + siodt.Ticks / TimeSpan.TicksPerMillisecond);
                            }
                            catch (IOException exception)
                            {
                                Logger.getInstance().error("Could not write to SIO log file. Reason:", exception);
                            }
                        }
                    }

                    
                }
            }
            catch(Exception ex)
            {
                Logger.getInstance().error(ex);
            }
        }

        /// <summary>
        /// Returns an empty list when the log file does not exist. Lines with fewer than two
        /// space-separated fields are skipped. A second field that is not a number throws, which
        /// stops reading; after the error handler runs, the events parsed before it are returned.
        /// </summary>
        private List<SIOEvent> ReadSIOCodeLog()
        {
            List<SIOEvent> events = new List<SIOEvent>();

            try
            {
                string filePath = Path.Combine(Util.ProgramDataLORRILIAPath, SIOLogFileName);
                if (File.Exists(filePath))
                {
                    using (StreamReader sr = new StreamReader(filePath))
                    {
                        string line;

                        while (!sr.EndOfStream)
                        {
                            line = sr.ReadLine();
                            string[] lineData = line.Split(' ');

                            if (lineData.Length > 1)
                            {
                                SIOEvent sioEvent = new SIOEvent();
                                sioEvent.Code = lineData[0];
                                sioEvent.Timestamp = new DateTime(Convert.ToInt64(lineData[1]) * TimeSpan.TicksPerMillisecond);
                                events.Add(sioEvent);
                            }                            
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }

            return events;
        }

        /// <summary>
        /// WasRead must be set before LogReadSIOEvent, which writes only read messages. Once
        /// logged, the next GetInfo matches them against the log and reports them as read. The
        /// registry flag is cleared whenever Messages is not null, even when nothing was unread.
        /// </summary>
        public void MarkEventAsRead()
        {
            SystemMonitorInfo sysMonitorInfo = this.GetInformation( false );
            if (sysMonitorInfo.Messages != null)
            {
                List<SIOCodeInfo> messagesToMark = sysMonitorInfo.Messages.FindAll( m => m.WasRead == false);
                messagesToMark.ForEach( sioCode =>
                {
                    sioCode.WasRead = true;
                } );
                                
                LogReadSIOEvent(messagesToMark);
                ClearSystemMonitorAlertRegistry();
            }            
        }
        
        /// <summary>
        /// Opens the System Monitor key under HKEY_LOCAL_MACHINE for writing, or creates the chain
        /// of subkeys, then sets SystemMonitorAlert to an empty string. Registry failures, such as
        /// lacking write access, are not caught here and reach the caller.
        /// </summary>
        private static void ClearSystemMonitorAlertRegistry()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Evritra\Evritra Solution Center\System Monitor", true) ??
                                     Registry.LocalMachine.OpenSubKey("SOFTWARE", true)
                                         .CreateSubKey("Evritra", RegistryKeyPermissionCheck.ReadWriteSubTree)
                                         .CreateSubKey("Evritra Solution Center", RegistryKeyPermissionCheck.ReadWriteSubTree)
                                         .CreateSubKey("System Monitor", RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                key.SetValue("SystemMonitorAlert", "", RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Writes random events for every code from the codes XML plus one fixed extra code,
        /// appending to the dummy file in the read log's millisecond format.
        /// </summary>
        private void GenerateDummySIOFile()
        {
            int maxAmountOfCodes = 10;
            DateTime initialTime = new DateTime(2014, 1, 1);
            // Whole seconds from the fixed start time to midnight today; Random.Next(duration)
            // stays below this, so every generated time falls before today.
            int duration = Convert.ToInt32((DateTime.Today - initialTime).TotalSeconds);

            List<string> codes = GetListOfCodes();

            Random rndNumber = new Random();

            codes.Add("D324");

            string code = "";

            using (StreamWriter sw = new StreamWriter(Path.Combine(Util.ProgramDataLORRILIAPath, DummySIOFileName), true))
            {
                foreach (string currentCode in codes)
                {
                    for (int i = 0; i < rndNumber.Next(maxAmountOfCodes) + 1; i++)
                    {
                        if (currentCode.Contains("_"))
                        {
                            // Every underscore gets the same random digit from 0 to 8, since
                            // Next(9) excludes 9: with digit 4, A_B_ becomes A4B4.
                            code = currentCode.Replace("_", rndNumber.Next(9).ToString());
                        }
                        else
                        {
                            code = currentCode;
                        }

                        try
                        {
                            sw.WriteLine(code + " " + initialTime.AddSeconds(rndNumber.Next(duration)).Ticks / TimeSpan.TicksPerMillisecond);
                        }
                        catch (IOException exception)
                        {
                            Logger.getInstance().error("Could not write to dummy SIO file. Reason:", exception);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A missing file makes the StreamReader constructor throw. The error handler runs and an
        /// empty list comes back, which GetInfo answers by generating the file. Lines are parsed as
        /// in ReadSIOCodeLog.
        /// </summary>
        private List<SIOEvent> ReadDummySIOFile()
        {
            List<SIOEvent> events = new List<SIOEvent>();

            try
            {
                using (StreamReader sr = new StreamReader(Path.Combine(Util.ProgramDataLORRILIAPath, DummySIOFileName)))
                {
                    string line;

                    while (!sr.EndOfStream)
                    {
                        line = sr.ReadLine();
                        string[] lineData = line.Split(' ');

                        if (lineData.Length > 1)
                        {
                            SIOEvent sioEvent = new SIOEvent();
                            sioEvent.Code = lineData[0];
                            sioEvent.Timestamp = new DateTime(Convert.ToInt64(lineData[1]) * TimeSpan.TicksPerMillisecond);
                            events.Add(sioEvent);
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
