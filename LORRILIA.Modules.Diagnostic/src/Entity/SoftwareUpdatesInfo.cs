/*
 * Result of the software update check. It holds Windows Update and TVSU details as strings, the
 * alerts raised and a return code. The constructor sets ReturnCode to INVALID, so an object that
 * no producer fills in still reads as invalid.
 */
using System;
using System.Collections.Generic;
using LORRILIA.Core.Alerts;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    internal class SoftwareUpdatesInfo
    {
        public string winDtLastUpdate { get; set; }
        public string winAutoDownloadUpdates { get; set; }
        public string PreLoad { get; set; }
        public string winIDStatus { get; set; }
        public string tvsuInstalled { get; set; }
        public string tvsuApp { get; set; }
        public string tvsuDtLastUpdate { get; set; }
        public List<Alert> Alerts { get; set; }
        public SoftwareUpdatesCodeEnum ReturnCode { get; set; }

        public SoftwareUpdatesInfo()
        {
            ReturnCode = SoftwareUpdatesCodeEnum.INVALID;
        }

        /// <summary>
        /// The codes use the top bits: INVALID is bit 31 and DISABLED_BY_ADMINISTRATOR is bit 30.
        /// SUCCESS is zero, so HasFlag(SUCCESS) is always true; test for success by equality
        /// instead.
        /// </summary>
        [Flags]
        public enum SoftwareUpdatesCodeEnum : uint
        {
            SUCCESS = 0x00000000,
            DISABLED_BY_ADMINISTRATOR = 0x40000000,
            INVALID = 0x80000000
        }
    }
}
