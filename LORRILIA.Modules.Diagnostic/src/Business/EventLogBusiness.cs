using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Linq;
using System.Security.AccessControl;
using LORRILIA.Core;
using LORRILIA.Modules.Diagnostic.DataInterface;

namespace LORRILIA.Modules.Diagnostic.Business
{
    /// <summary>
    /// This class contains methods related with manage Windows EventViewer alerts.
    /// </summary>
    internal class EventLogBusiness
    {
        /// <summary>
        /// Windows EventViewer path.
        /// </summary>
        private const string EVENT_VIEWER_PATH = "Microsoft-Windows-Diagnosis-Pla/Operational";

        /// <summary>
        /// Query event to generate the alert start event info.
        /// </summary>
        private const string ALERTS_STARTED_EVENT_SPEC = "*[System/EventID=1003 and UserData/DataCollectorSetStart/Name='{0}']";

        /// <summary>
        /// Query event to get the alert occured event info.
        /// </summary>
        private const string ALERTS_OCCURED_EVENT_SPEC1 =
            "<QueryList>" +
            "  <Query Id=\"0\" Path=\"{0}\">" +
            "    <Select Path=\"{0}\">" +
            "        *[System[ " +
            "        TimeCreated[timediff(@SystemTime) &lt;= {2} and timediff(@SystemTime) &gt;= {3}] and EventID=2031 and Execution[{1}]]]" +
            "    </Select>" +
            "  </Query>" +
            "</QueryList>";

        private const string ALERTS_ID_OCCURED_EVENT_SPEC1 =
            "<QueryList>" +
            "  <Query Id=\"0\" Path=\"{0}\">" +
            "    <Select Path=\"{0}\">" +
            "        *[System[ " +
            "        EventID=1003] and UserData/DataCollectorSetStart/Name='{1}']" +
            "    </Select>" +
            "  </Query>" +
            "</QueryList>";

        /// <summary>
        /// Time from last 24 hours.
        /// </summary>
        private long TimeFromLast24Hours
        {
            get { return 1 * 24 * 60 * 60 * 1000; }
        }

        /// <summary>
        /// Time from this day 00:00 hours.
        /// </summary>
        private long TimeFromPresentDay
        {
            get 
            { 
                TimeSpan timeFromToday = DateTime.Now.TimeOfDay;

                long timeInMiliseconds = (long)timeFromToday.TotalMilliseconds;

                return timeInMiliseconds; 
            }
        }

        /// <summary>
        /// Time from yesterday 00:00 hours.
        /// </summary>
        private long TimeFromYesterday00h
        {
            get { return this.TimeFromLast24Hours + this.TimeFromPresentDay; }
        }

        /// <summary>
        /// Time from today 00:00 hours.
        /// </summary>
        private long TimeFromToday00h
        {
            get { return this.TimeFromPresentDay; }
        }

        /// <summary>
        /// Instance of IEventLogData.
        /// </summary>
        private IEventLogData eventLogData;

        /// <summary>
        /// EventLogBusiness contructor.
        /// </summary>
        /// <param name="dataFactory">Instace of IDataFactory.</param>
        public EventLogBusiness(IDataFactory dataFactory)
        {
            this.eventLogData = dataFactory.GetEventLogData();
        }

        /// <summary>
        /// Use this method to get Windows EventViewer records.
        /// </summary>
        /// <param name="pathEvent">Path to read from the Eventviewer.</param>
        /// <param name="queryString">Query string to filter the records.</param>
        /// <returns>Records filtered from the Eventviewer.</returns>
        public IEnumerable<EventRecord> GetEventRecords(
                                                        string pathEvent,
                                                        string queryString)
        {
            using (EventLogReader logReader = this.eventLogData.GetEventReader(pathEvent, queryString))
            {
                EventRecord eventInstance = logReader.ReadEvent();

                while (eventInstance != null)
                {
                    yield return eventInstance;

                    eventInstance = logReader.ReadEvent();
                }
            }
        }

        /// <summary>
        /// Use this method to add new Alert Entry on EventViewer.
        /// </summary>
        /// <param name="alertName">Alert name to add on text.</param>
        public bool AddEventLog(string alertName)
        {
            bool result;
            try
            {
                string eventStart = 
                    string.Format(EventLogBusiness.ALERTS_STARTED_EVENT_SPEC, 
                                  alertName);

                // Get alert start
                IEnumerable<EventRecord> eventViewerRecords = 
                    this.GetEventRecords(EventLogBusiness.EVENT_VIEWER_PATH, eventStart);

                // Get ProcessId who called the alert
                string processId = 
                    eventViewerRecords.Last().ProcessId.ToString();

                // Create Alert Entry
                string alertMessage = "AlertName=" + alertName + "\n";
                alertMessage = alertMessage + "ProcessId=" + processId + "\n";
                alertMessage += "DIV\n";

                this.eventLogData.AddEventLog("LORRILIA", "Application", alertMessage);

                result = true;
            }
            catch (Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
                result = false;
            }
            return result;
        }

        /// <summary>
        /// This method lists every Process Id from the Eventviewer alerts.
        /// </summary>
        /// <param name="alertName">Name of the alert filter.</param>
        /// <returns>List of Process Id to the alerts. (Query Spec)</returns>
        public string GetEventViewerProcessesId(string alertName)
        {
            string processIdQuerySpecification1 = 
                string.Format(EventLogBusiness.ALERTS_ID_OCCURED_EVENT_SPEC1,
                                EventLogBusiness.EVENT_VIEWER_PATH,
                                alertName);

            IEnumerable<EventRecord> eventViewerRecords = 
                this.GetEventRecords(EventLogBusiness.EVENT_VIEWER_PATH,
                                        processIdQuerySpecification1);

            int nAlerts = 0;
            System.Text.StringBuilder processIdFilter = new System.Text.StringBuilder();
            foreach (EventRecord record in eventViewerRecords)
            {
                if (nAlerts <= 20)
                {
                    if (record.ProcessId != null)
                        processIdFilter.Append(" or @ProcessID=").Append(record.ProcessId.Value.ToString());
                }
                nAlerts++;
            }

            // Removing the first "or" of the string
            if (processIdFilter.Length > 0)
            {
                processIdFilter.Remove(0, 4);
                return processIdFilter.ToString();
            }

            return "@ProcessID=0";
        }

        /// <summary>
        /// To issue a alert one must create it in the Windows Performance Monitor.
        /// So, each D2D pooling is created and an entry is created in the Windows EventViewer.
        /// This method reads every alert in the EventViewer and returns a list of all alerts that were issued.
        /// The method returns the crop of alerts from yesterday's 00:00 hours to today's 00:00 hours.
        /// </summary>
        /// <param name="alertName">Alert name to search in Eventviewer.</param>
        /// <returns>List of time issued to the alert.</returns>
        public IEnumerable<string> GetEventViewerAlerts(string alertName)
        {
            string processIdFilter = this.GetEventViewerProcessesId(alertName);

            string alertsOccurredEvent =
                string.Format(EventLogBusiness.ALERTS_OCCURED_EVENT_SPEC1,
                                EventLogBusiness.EVENT_VIEWER_PATH,
                                processIdFilter,
                                this.TimeFromYesterday00h,
                                this.TimeFromToday00h);

            IEnumerable<EventRecord> eventViewerRecords =
                this.GetEventRecords(EventLogBusiness.EVENT_VIEWER_PATH,
                                        alertsOccurredEvent);

            foreach (EventRecord record in eventViewerRecords)
            {
                if (record.TimeCreated != null)
                    yield return record.TimeCreated.Value.ToString();
            }
        }
    }
}
