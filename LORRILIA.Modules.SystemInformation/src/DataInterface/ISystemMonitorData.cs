using System.Collections.Generic;
using LORRILIA.Modules.SystemInformation.Entity;

namespace LORRILIA.Modules.SystemInformation.DataInterface
{
    internal interface ISystemMonitorData
    {
        SIOCodeInfo FindSIOCodeInfo(string code, Dictionary<string, SIOCodeInfo> codes);

        Dictionary<string, SIOCodeInfo> IndexSIOCodes();

        List<SIOEvent> ReadSuperIOEvents();

        void ForceNewEventsRetrieval();

        bool HasSuperIOEventLog();
    }
}
