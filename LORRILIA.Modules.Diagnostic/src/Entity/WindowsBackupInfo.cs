/*
 * Windows backup state as three strings: the status, the last backup and the next backup.
 */
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    internal class WindowsBackupInfo
    {
        public string winStatus { get; set; }
        public string winLastBackup { get; set; }
        public string winNextBackup { get; set; }
    }
}
