/*
 * Declares reading SuperIO events, indexing SIO codes into a string-keyed dictionary, and looking
 * up one code in such a dictionary. IndexSIOCodes returns exactly the dictionary type that
 * FindSIOCodeInfo takes. It also declares a way to force new events to be retrieved and a check
 * for whether a SuperIO event log exists.
 */
using LORRILIA.Modules.Checkup.Entity;
using System.Collections.Generic;

namespace LORRILIA.Modules.Checkup.DataInterface
{
    interface ISystemMonitorData
    {
        SIOCodeInfo FindSIOCodeInfo(string code, Dictionary<string, SIOCodeInfo> codes);

        Dictionary<string, SIOCodeInfo> IndexSIOCodes();

        List<SIOEvent> ReadSuperIOEvents();

        void ForceNewEventsRetrieval();
        bool HasSuperIOEventLog();
    }
}
