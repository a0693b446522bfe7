/*
 * Software update status: dates, settings and install state all held as strings, a list of alerts,
 * and a flags return code. The constructor sets that code to INVALID. Unlike most sibling records,
 * it carries a list of alerts rather than a single one.
 */
using LORRILIA.Core.Alerts;
using System;
using System.Collections.Generic;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class SoftwareUpdatesInfo
    {
        #region Constructors
        public SoftwareUpdatesInfo()
        {
            ReturnCode = SoftwareUpdatesCodeEnum.INVALID;
        }
        #endregion
        #region Enums
        /// <summary>
        /// Besides SUCCESS (0), only DISABLED_BY_ADMINISTRATOR (1073741824) and INVALID
        /// (2147483648) are defined.
        /// </summary>
        [Flags]
        public enum SoftwareUpdatesCodeEnum : UInt32
        {
            SUCCESS = 0,
            DISABLED_BY_ADMINISTRATOR = 1 << 30,
            INVALID = 1u << 31,
        }
        #endregion
        #region Properties
        public string winDtLastUpdate { get; set; }
        public string winAutoDownloadUpdates { get; set; }
        public string PreLoad { get; set; }
        public string winIDStatus { get; set; }
        public string tvsuInstalled { get; set; }
        public string tvsuApp { get; set; }
        public string tvsuDtLastUpdate { get; set; }
        public List<Alert> Alerts { get; set; }
        public SoftwareUpdatesCodeEnum ReturnCode { get; set; }
        #endregion
    }
}
