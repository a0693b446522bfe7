/*
 * Super I/O event access. IndexSIOCodes builds a code-keyed dictionary, which is then passed to
 * FindSIOCodeInfo to look up one code. Events are read as SIOEvent lists, fresh retrieval can be
 * forced, and HasSuperIOEventLog reports whether the log exists.
 */
using System.Collections.Generic;
using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.DataInterface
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
