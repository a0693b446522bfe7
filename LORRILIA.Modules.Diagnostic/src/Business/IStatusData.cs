/*
 * Storage for screen status entries. It reads, saves and deletes whole StatusInfo lists and gets
 * or sets single entries by id. It also keeps an XML copy in memory that is updated entry by entry
 * or replaced by a whole list, then written to file by DumpXMLInMemoryToFile.
 */
using System.Collections.Generic;

using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal interface IStatusData : IData
    {
        List<StatusInfo> GetInformation();

        StatusInfo GetStatusValue(string id);

        List<StatusInfo> NewStatusList();

        void SetStatusValue(StatusInfo status);

        void SaveStatusInfo(List<StatusInfo> listStatus);

        void Delete();

        void UpdateXMLInMemory(StatusInfo status);

        void DumpXMLInMemoryToFile();

        void ReplaceXMLInMemoryWithNewStatusList(List<StatusInfo> list);

        string TranslateFromId(string id);
    }
}
