/*
 * Carries backup status: the rnr-prefixed fields for one backup application, the win-prefixed
 * fields for Windows backup, an alert, and a return code that stays INVALID until something sets
 * it.
 */
using LORRILIA.Core.Alerts;
using System;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class BackupInfo
    {
        /// <summary>
        /// A flags enum: SUCCESS is zero, meaning no bits are set, and DISABLED_BY_ADMINISTRATOR
        /// and INVALID take the two highest bits of the uint.
        /// </summary>
        [Flags]
        public enum BackupReturnCodesEnum : uint
        {
            SUCCESS = 0x00,
            DISABLED_BY_ADMINISTRATOR = 0x40000000,
            INVALID = 0x80000000
        }

        #region Constructor
        public BackupInfo()
        {
            this.ReturnCode = BackupReturnCodesEnum.INVALID;
        }
        #endregion

        // RnR
        public string rnrInstalled { get; set; }
        public string rnrApp { get; set; }
        public string rnrLastBackup { get; set; }
        public string rnrCanceled { get; set; }
        public string rnrStatus { get; set; }
        public string rnrNextBackup { get; set; }
        public string rnrBackupLocation { get; set; }
        public string oneKeyPath { get; set; }

        // Windows
        public string winStatus { get; set; }
        public string winLastBackup { get; set; }
        public string winNextBackup { get; set; }
        public bool isFileHistory { get; set; }

        public Alert Alert { get; set; }
        public BackupReturnCodesEnum ReturnCode { get; set; }
    }
}
