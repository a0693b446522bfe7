/*
 * Holds the same rnr-prefixed backup fields as BackupInfo, but as a standalone object with no
 * alert or return code.
 */
namespace LORRILIA.Modules.Diagnostic.Entity
{
    class EvritraBackupInfo
    {
        /// <summary>
        /// Every field starts as string.Empty, so readers can compare or concatenate without null
        /// checks. The same-named fields in BackupInfo start null.
        /// </summary>
        public EvritraBackupInfo()
        {
            rnrInstalled = string.Empty;
            rnrApp = string.Empty;
            rnrLastBackup = string.Empty;
            rnrCanceled = string.Empty;
            rnrStatus = string.Empty;
            rnrNextBackup = string.Empty;
            rnrBackupLocation = string.Empty;
            oneKeyPath = string.Empty;
        }

        public string rnrInstalled { get; set; }
        public string rnrApp { get; set; }
        public string rnrLastBackup { get; set; }
        public string rnrCanceled { get; set; }
        public string rnrStatus { get; set; }
        public string rnrNextBackup { get; set; }
        public string rnrBackupLocation { get; set; }
        public string oneKeyPath { get; set; }
    }
}
