/*
 * Reads the PLA operational event channel to link a collector set name to the processes that
 * started it. It then lists when events with ID 2031 from those processes occurred during the
 * whole of yesterday. GetEventRecords streams records lazily from the reader that IEventLogData
 * provides, and the other methods build XPath or QueryList filters by formatting the constants.
 * AddEventLog writes a key=value message ending in a DIV line to the Application log.
 */
using LORRILIA.Core;
using LORRILIA.Modules.Checkup.DataInterface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace LORRILIA.Modules.Checkup.Business
{
    class EventLogBusiness
    {
        private const string EVENT_VIEWER_PATH = "Microsoft-Windows-Diagnosis-Pla/Operational";
        /// <summary>
        /// {0} takes the set name, and the filter matches start events with ID 1003 for that set.
        /// </summary>
        private const string ALERTS_STARTED_EVENT_SPEC = "*[System/EventID=1003 and UserData/DataCollectorSetStart/Name='{0}']";

        // http://msdn.microsoft.com/en-us/library/windows/desktop/dd996910(v=vs.85).aspx
        // http://msdn.microsoft.com/en-us/library/dd996902(v=vs.85).aspx
        private const string ALERTS_OCCURED_EVENT_SPEC1 =
            "<QueryList>" +
                "  <Query Id=\"0\" Path=\"{0}\">" +
                "    <Select Path=\"{0}\">" +
                    @"        *[System["+
                     @"         TimeCreated[timediff(@SystemTime) &lt;= {2} and timediff(@SystemTime) &gt;= {3}] and EventID=2031 and Execution[{1}]]]" +
                "    </Select>" +
            "  </Query>" +
            "</QueryList>";

        /// <summary>
        /// {0} is the channel path and {1} is the set name. The filter matches the same start
        /// events as ALERTS_STARTED_EVENT_SPEC, wrapped in a QueryList.
        /// </summary>
        private const string ALERTS_ID_OCCURED_EVENT_SPEC1 =
            "<QueryList>" +
                "  <Query Id=\"0\" Path=\"{0}\">" +
                "    <Select Path=\"{0}\">" +
                    @"        *[System[" +
                     @"         EventID=1003] and UserData/DataCollectorSetStart/Name='{1}']" +
                "    </Select>" +
            "  </Query>" +
            "</QueryList>";

        private long TimeFromLast24Hours { get { return 24L * 60 * 60 * 1000; } }
        private long TimeFromPresentDay { get { return (long)DateTime.Now.TimeOfDay.TotalMilliseconds; } }
        /// <summary>
        /// At 10:00 the present day gives 36,000,000 ms, so this gives 86,400,000 + 36,000,000 =
        /// 122,400,000 ms, which is yesterday at 00:00.
        /// </summary>
        private long TimeFromYesterday00h { get { return this.TimeFromLast24Hours + this.TimeFromPresentDay; } }
        private long TimeFromToday00h { get { return this.TimeFromPresentDay; } }

        private IEventLogData eventLogData;

        public EventLogBusiness(IDataFactory dataFactory)
        {
            eventLogData = dataFactory.GetEventLogData();
        }

        /// <summary>
        /// The reader opens on the first MoveNext and is disposed when enumeration ends or the
        /// enumerator is disposed. Enumerating the result twice runs the query twice.
        /// </summary>
        public IEnumerable<System.Diagnostics.Eventing.Reader.EventRecord> GetEventRecords(string pathEvent, string queryString)
        {
            using (var logReader = eventLogData.GetEventReader(pathEvent, queryString))
            {
                var eventInstance = logReader.ReadEvent();
                while (eventInstance != null)
                {
                    yield return eventInstance;
                    eventInstance = logReader.ReadEvent();
                }
            }
        }

        /// <summary>
        /// Last enumerates every matching start event and keeps the process ID of the final one.
        /// When no event matches, Last throws, the exception is reported and false is returned.
        /// </summary>
        public bool AddEventLog(string alertName)
        {
            // Lib com a busca do event viewer
            try
            {
                // Pega o ID do Processo que gerou o alerta que acabou de iniciar
                var eventSpec = String.Format(ALERTS_STARTED_EVENT_SPEC, alertName);

                var eventRecords = GetEventRecords(EVENT_VIEWER_PATH, eventSpec);

                var processId = eventRecords.Last().ProcessId.ToString();

                var message = "AlertName=" + alertName + "\n";
                message += "ProcessId=" + processId + "\n";
                message += "DIV\n";

                eventLogData.AddEventLog("LORRILIA", "Application", message);

                return true;
            }
            catch (Exception e)
            {
                ErrorHandler.getInstance().Handle(e);

                return false;
            }
        }

        public string GetEventViewerProcessesId(string alertName)
        {
            var alertsIdOccuredEvent = String.Format(ALERTS_ID_OCCURED_EVENT_SPEC1, EVENT_VIEWER_PATH, alertName);

            var eventRecords = GetEventRecords(EVENT_VIEWER_PATH, alertsIdOccuredEvent);

            // uma lista com os IDs de processos que geraram alertas do tipo
            // todos deveriam ser iguais
            // usado na proxima busca
            int countEventLogs = 0;
            var sb = new StringBuilder();
            foreach (var record in eventRecords)
            {
                // Evitar de pedir muitos eventos no log
                if (countEventLogs <= 20)
                {
                    if (record.ProcessId != null)
                    {
                        sb.Append(" or @ProcessID=" + record.ProcessId);
                    }
                }

                countEventLogs += 1;
            }

            if (sb.Length > 0)
            {
                sb.Remove(0, 4);

                return sb.ToString();
            }

            return "@ProcessID=0";
        }

        /// <summary>
        /// Yields each event's creation time as a string in the current culture's format. Events
        /// without a time are skipped.
        /// </summary>
        public IEnumerable<string> GetEventViewerAlerts(string alertName)
        {
            var processIdFilter = GetEventViewerProcessesId(alertName);
            // {1} receives the process clause, {2} the older bound and {3} the newer bound of the
            // timediff window.
            var alertsOccurredEvent = String.Format(ALERTS_OCCURED_EVENT_SPEC1, EVENT_VIEWER_PATH, processIdFilter, this.TimeFromYesterday00h, this.TimeFromToday00h);

            var eventRecords = GetEventRecords(EVENT_VIEWER_PATH, alertsOccurredEvent);

            foreach (var record in eventRecords)
            {
                if (record.TimeCreated != null)
                {
                    yield return record.TimeCreated.Value.ToString();
                }
            }
        }
    }
}
