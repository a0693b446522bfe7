using LORRILIA.Modules.SystemInformation.Entity;

namespace LORRILIA.Modules.SystemInformation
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
