/*
 * Data source for backup checks: it adds Windows backup state, File History state, a recovery path
 * read through a registry key name and an other-tool check to the machine-family checks of IData.
 */
using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal interface IBackupData : IData
    {
        WindowsBackupInfo GetWindowsBackupInfo(bool fileHistoryEnabled, bool isWin8);
        EvritraBackupInfo GetRnRInformation();
        bool FileHistoryEnabled(bool isWin8);
        string GetOneKeyRecoveryPath(string onekeyRegistryKey);
        bool IsUsingAnotherTool();
    }
}
