using System.Diagnostics.Eventing.Reader;

namespace LORRILIA.Modules.SystemInformation.DataInterface
{
    internal interface IEventLogData
    {
        EventLogReader GetEventReader(string pathEvent, string queryString);

        void AddEventLog(string sSource, string sLog, string sEvent);
    }
}
