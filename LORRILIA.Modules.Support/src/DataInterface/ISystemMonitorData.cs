using System.Collections.Generic;
using LORRILIA.Modules.Support.Entity;

namespace LORRILIA.Modules.Support.DataInterface
{
    /// <summary>
    /// IndexSIOCodes builds the code-to-info map that FindSIOCodeInfo takes as an argument, so the
    /// file can be read once and reused across many lookups. Codes are keyed as strings, so a
    /// lookup must use the same text form the index was built with.
    /// </summary>
    internal interface ISystemMonitorData
    {
        /// <summary>
        /// Returns SIOCodeInfo instance for the code specified, if exists.
        /// </summary>
        /// <param name="code">INTEGER SIO code</param>
        /// <param name="codes">SIOeventcodes.csv content (SIO code -> SIOCodeInfo entity)</param>
        /// <returns></returns>
        SIOCodeInfo FindSIOCodeInfo(string code, Dictionary<string, SIOCodeInfo> codes);

        /// <summary>
        /// Reads SIOeventcodes.csv from console/bin directory and return the content.
        /// </summary>
        /// <returns></returns>
        Dictionary<string, SIOCodeInfo> IndexSIOCodes();

        /// <summary>
        /// Reads Super IO events from iLO IML, Windows IML and returns the data found.
        /// </summary>
        /// <returns></returns>
        List<SIOEvent> ReadSuperIOEvents();

        /// <summary>
        /// Writes/updates the file [ALRiLOData.xml] which is used by the front-end to enable/disable the
        /// "Force New Events Retrieval" button and updates data stored in the file after the data retrieval.
        /// </summary>
        void ForceNewEventsRetrieval();

        /// <summary>
        /// Determines whether SIO event log exists or not by calling various methods and assessing the returned data. Note that we do
        /// not consider local logs.
        /// </summary>
        /// <returns></returns>
        bool HasSuperIOEventLog();
    }
}
