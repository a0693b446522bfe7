/*
 * Result of a hardware scan lookup: the last scan date as a string, a scan result code, an
 * optional alert, and a flags return code. The constructor sets that code to INVALID, so an
 * unfilled instance is distinguishable from SUCCESS (0).
 */
using LORRILIA.Core.Alerts;
using LORRILIA.Modules.SystemInformation.Enumeration;
using System;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class HWScanInfo
    {
        #region Constructors
        public HWScanInfo()
        {
            ReturnCode = HWScanReturnCode.INVALID;
        }
        #endregion
        #region Properties
        public string LastScanDate { get; set; }
        public HWScanResultCode ScanResult { get; set; }
        public HWScanReturnCode ReturnCode { get; set; }
        public Alert Alert { get; set; }
        #endregion
        #region Enums
        /// <summary>
        /// The values are single bits and combine with |. NEVER_EXECUTED is bit 0 (value 1); the
        /// two high bits, 30 and 31, are shared in layout with the sibling result types.
        /// </summary>
        [Flags]
        public enum HWScanReturnCode : uint
        {
            SUCCESS = 0,
            NEVER_EXECUTED = 1 << 0,
            DISABLED_BY_ADMINISTRATOR = 1 << 30,
            INVALID = 1u << 31,
        }
        #endregion
    }
}
