using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using LORRILIA.Modules.Diagnostic.DataInterface;

namespace LORRILIA.Modules.Diagnostic.Data
{
    internal class EventLogData : IEventLogData
    {
        public EventLogReader GetEventReader(string pathEvent, string queryString)
        {
            return new EventLogReader(new EventLogQuery(pathEvent, PathType.LogName, queryString));
        }

        public void AddEventLog(string sSource, string sLog, string sEvent)
        {
            if (!EventLog.SourceExists(sSource))
            {
                EventLog.CreateEventSource(sSource, sLog);
            }
            EventLog.WriteEntry(sSource, sEvent);
        }
    }
}
