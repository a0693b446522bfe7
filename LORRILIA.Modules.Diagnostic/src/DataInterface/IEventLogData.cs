/*
 * Event log access: it returns a reader for a log path and query string, and writes an entry given
 * source, log name and message text.
 */
using System.Diagnostics.Eventing.Reader;

namespace LORRILIA.Modules.Diagnostic.DataInterface
{
    internal interface IEventLogData
    {
        EventLogReader GetEventReader(string pathEvent, string queryString);

        void AddEventLog(string sSource, string sLog, string sEvent);
    }
}
