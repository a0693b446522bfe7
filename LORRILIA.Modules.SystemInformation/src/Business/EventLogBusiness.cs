/*
 * Reads and writes Windows event log entries about Performance Logs and Alerts data collector
 * sets, with all reader and writer access going through the IEventLogData from the data factory.
 * GetEventRecords turns an EventLogReader query into a lazy sequence that the other methods
 * consume. AddEventLog finds the newest start event for a named set and logs its process id to the
 * application log. GetEventViewerAlerts first builds a process-id filter from start events through
 * GetEventViewerProcessesId, then lists creation times of events with ID 2031 from those processes
 * that were created during the previous calendar day.
 */
using System;
using System.Diagnostics.Eventing.Reader;
using System.Collections.Generic;
using System.Linq;
using LORRILIA.Modules.SystemInformation.DataInterface;
using LORRILIA.Core;

namespace LORRILIA.Modules.SystemInformation.Business
{
    class EventLogBusiness
    {
        private const string EVENT_VIEWER_PATH = "Microsoft-Windows-Diagnosis-Pla/Operational";
        /// <summary>
        /// XPath filter for start events of one set; {0} is the set name, placed inside single
        /// quotes.
        /// </summary>
        private const string ALERTS_STARTED_EVENT_SPEC = "*[System/EventID=1003 and UserData/DataCollectorSetStart/Name='{0}']";
        /// <summary>
        /// Structured XML query: {0} is the log path, {1} a process-id expression inside
        /// Execution[...], {2} and {3} the oldest and newest age in milliseconds that timediff
        /// accepts; the comparison operators are escaped because the text is XML.
        /// </summary>
        private const string ALERTS_OCCURED_EVENT_SPEC1 = "<QueryList>" +
                                                            "  <Query Id=\"0\" Path=\"{0}\">" +
                                                            "    <Select Path=\"{0}\">" +
                                                                "        *[System[" +
                                                                "         TimeCreated[timediff(@SystemTime) &lt;= {2} and timediff(@SystemTime) &gt;= {3}] and EventID=2031 and Execution[{1}]]]" +
                                                            "    </Select>" +
                                                            "  </Query>" +
                                                        "</QueryList>";
        private const string ALERTS_ID_OCCURED_EVENT_SPEC1 = "<QueryList>" +
                                                            "  <Query Id=\"0\" Path=\"{0}\">" +
                                                            "    <Select Path=\"{0}\">" +
                                                                "        *[System[" +
                                                                "         EventID=1003] and UserData/DataCollectorSetStart/Name='{1}']" +
                                                            "    </Select>" +
                                                            "  </Query>" +
                                                        "</QueryList>";
        private IEventLogData eventLogData;

        /// <summary>
        /// The ages below are milliseconds back from now, the unit timediff uses. At 06:00,
        /// TimeFromPresentDay is 21,600,000, so TimeFromYesterday00h is 108,000,000 (30 h) and
        /// TimeFromToday00h is 21,600,000 (6 h), a window running from yesterday 00:00 to today
        /// 00:00.
        /// </summary>
        private long TimeFromLast24Hours
        {
            get { return 24 * 60 * 60 * 1000; }
        }
        private long TimeFromPresentDay
        {
            get { return (long)DateTime.Now.TimeOfDay.TotalMilliseconds; }
        }
        private long TimeFromYesterday00h
        {
            get
            {
                return TimeFromLast24Hours + TimeFromPresentDay;
            }
        }
        private long TimeFromToday00h
        {
            get
            {
                return TimeFromPresentDay;
            }
        }

        public EventLogBusiness(IDataFactory dataFactory)
        {
            eventLogData = dataFactory.GetEventLogData();
        }

        /// <summary>
        /// As an iterator, this opens the reader on the first MoveNext rather than at the call, and
        /// disposes it when enumeration ends or the enumerator is disposed; each new enumeration
        /// runs the query again.
        /// </summary>
        public IEnumerable<EventRecord> GetEventRecords(string pathEvent, string queryString)
        {
            using (EventLogReader logReader = eventLogData.GetEventReader(pathEvent, queryString))
            {
                EventRecord eventInstance = logReader.ReadEvent();
                while (eventInstance != null)
                {
                    yield return eventInstance;
                    eventInstance = logReader.ReadEvent();
                }
            }
        }

        public bool AddEventLog(string alertName)
        {
            try
            {
                //Getting the event ID
                var alertsOccurredEvent = string.Format(ALERTS_STARTED_EVENT_SPEC, alertName);
                var eventRecords = GetEventRecords(EVENT_VIEWER_PATH, alertsOccurredEvent);
                // Last() reads every matching record to take the final one in log order; with no
                // match it throws, and the catch turns that into false. A record without a process
                // id gives an empty ProcessId text.
                string processId = eventRecords.Last().ProcessId.ToString();

                //Preparing data for logging
                string data = "AlertName=" + alertName + "\n";
                // The logged data is newline-separated key=value lines closed by a DIV line.
                data += "ProcessId=" + processId + "\n";
                data += "DIV" + "\n";

                //Loggin to LORRILIA event viewer
                eventLogData.AddEventLog("LORRILIA", "Application", data);

                return true;
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
                return false;
            }
        }

        public string GetEventViewerProcessesId(string alertName)
        {
            //Getting the event ID
            var alertsOccurredEvent = string.Format(ALERTS_ID_OCCURED_EVENT_SPEC1, EVENT_VIEWER_PATH, alertName);
            var eventRecords = GetEventRecords(EVENT_VIEWER_PATH, alertsOccurredEvent);
            int count = 0;

            System.Text.StringBuilder processIds = new System.Text.StringBuilder();
            foreach (EventRecord processIdRecord in eventRecords)
            {
                // Because count starts at 0, at most the first 21 records contribute, and records
                // without a process id still advance the count.
                if (count <= 20)
                {
                    if (processIdRecord.ProcessId != null)
                        processIds.Append(" or @ProcessID=").Append(processIdRecord.ProcessId.Value.ToString());
                }
                count++;
            }

            if (processIds.Length > 0)
            {
                // Drops the leading " or " (4 characters): " or @ProcessID=12 or @ProcessID=34"
                // becomes "@ProcessID=12 or @ProcessID=34".
                processIds.Remove (0, 4);
                return processIds.ToString();
            }else
            {
                // With no ids, this fixed expression keeps the Execution[...] predicate in the
                // caller's query from being empty.
                return "@ProcessID=0";
            }
        }

        public IEnumerable<string> GetEventViewerAlerts(string alertName)
        {
            string processIdFilter = this.GetEventViewerProcessesId(alertName);

            //Getting the event ID
            var alertsOccurredEvent = string.Format(ALERTS_OCCURED_EVENT_SPEC1, 
                EVENT_VIEWER_PATH, processIdFilter, TimeFromYesterday00h, TimeFromToday00h);
            var eventRecords = GetEventRecords(EVENT_VIEWER_PATH, alertsOccurredEvent);
            // This method is lazy too: both queries run only when the caller enumerates, and their
            // exceptions reach the caller then. Times are formatted by DateTime.ToString under the
            // current culture.
            foreach (EventRecord record in eventRecords)
            {
                if (record.TimeCreated!=null)
                yield return record.TimeCreated.Value.ToString();
            }
        }
    }
}
