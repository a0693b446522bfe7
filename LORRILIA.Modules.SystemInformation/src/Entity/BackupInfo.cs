using System;
using LORRILIA.Core.Alerts;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    /// <summary>
    /// OneKeyRecovery backup information.
    /// </summary>
    class BackupInfo
    {
        /// <summary>
        /// Flags: the two error values use the top two bits, so they can be combined. SUCCESS is 0,
        /// so HasFlag(SUCCESS) is always true; compare for equality instead.
        /// </summary>
        [Flags]
        public enum BackupReturnCodesEnum : UInt32
        {
            SUCCESS = 0x00000000,
            DISABLED_BY_ADMINISTRATOR = 0x40000000,
            INVALID = 0x80000000
        }


        /// <summary>
        /// BackupInfo constructor
        /// </summary>
        public BackupInfo()
        {
            // An enum field defaults to 0, which is SUCCESS. Starting at INVALID keeps an unfilled
            // object from reading as a success.
            ReturnCode = BackupReturnCodesEnum.INVALID;
        }

        /// <summary>
        /// retrieve rnr installed.
        /// </summary>
        public string rnrInstalled { get; set; }
        /// <summary>
        /// retrieve rnr app.
        /// </summary>
        public string rnrApp { get; set; }

        /// <summary>
        /// retrieve rnr lastBackup.
        /// </summary>
        public string rnrLastBackup { get; set; }

        /// <summary>
        /// retrieve rnr status.
        /// </summary>
        public string rnrCanceled { get; set; }
        public string rnrStatus { get; set; }

        /// <summary>
        /// retrieve Next if backup scheduled.
        /// </summary>
        public string rnrNextBackup { get; set; }

        /// <summary>
        /// retrieve BackupLocation if backup scheduled.
        /// </summary>
        public string rnrBackupLocation { get; set; }

        /// <summary>
        /// retrieve win OneKeyRecovery path
        /// </summary>
        public string oneKeyPath { get; set; }

        #region Win backup Section
        /// <summary>
        /// retrieve Win OneKeyRecovery operational status.
        /// </summary>
        public string winStatus { get; set; }

        // retrieve last date backup.
        public string winLastBackup { get; set; }
        // retrieve the next backup
        public string winNextBackup { get; set; }
        #endregion
        /// <summary>
        /// File History used.
        /// </summary>
        public bool isFileHistory { get; set; }

        /// <summary>
        /// Alert data structure
        /// </summary>
        public Alert Alert { get; set; }

        /// <summary>
        /// Performance monitor screen return code.
        /// </summary>
        public BackupReturnCodesEnum ReturnCode { get; set; }        
    }
}
