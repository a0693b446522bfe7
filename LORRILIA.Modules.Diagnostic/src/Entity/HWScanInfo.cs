/*
 * Reports the last hardware scan: its date, its result code, an alert, and a return code that
 * starts as INVALID.
 */
using LORRILIA.Core.Alerts;
using LORRILIA.Modules.Diagnostic.Enumeration;
using System;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class HWScanInfo
    {
        [Flags]
        public enum HWScanReturnCode : uint
        {
            SUCCESS = 0x00,
            /// <summary>
            /// Set when no scan has run, in which case LastScanDate and ScanResult carry no scan
            /// data.
            /// </summary>
            NEVER_EXECUTED = 0x01,
            DISABLED_BY_ADMINISTRATOR = 0x40000000,
            INVALID = 0x80000000
        }

        #region Constructor
        public HWScanInfo()
        {
            this.ReturnCode = HWScanReturnCode.INVALID;
        }
        #endregion

        public string LastScanDate { get; set; }
        public HWScanResultCode ScanResult { get; set; }
        public HWScanReturnCode ReturnCode { get; set; }
        public Alert Alert { get; set; }
    }
}
