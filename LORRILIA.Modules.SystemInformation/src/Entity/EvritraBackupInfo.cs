/*
 * Backup status record in which every field is a string, including ones holding dates and yes/no
 * answers, so any parsing is left to the consumer.
 */
namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class EvritraBackupInfo
    {
        #region Constructors
        /// <summary>
        /// Every field starts as string.Empty rather than null. Callers can therefore call string
        /// methods on a field a reader never filled, unless something later assigns null to it
        /// explicitly.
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
        #endregion
        #region Properties
        public string rnrInstalled { get; set; }
        public string rnrApp { get; set; }
        public string rnrLastBackup { get; set; }
        public string rnrCanceled { get; set; }
        public string rnrStatus { get; set; }
        public string rnrNextBackup { get; set; }
        public string rnrBackupLocation { get; set; }
        public string oneKeyPath { get; set; }
        #endregion
    }
}
