/*
 * Wraps the predictive results for every device: the device list, an alert, display and freshness
 * flags, and a return code.
 */
using LORRILIA.Core.Alerts;
using System;
using System.Collections.Generic;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class PredictiveInfo
    {
        [Flags]
        public enum PredictiveInfoReturnCode : uint
        {
            SUCCESS = 0x00,
            /// <summary>
            /// NOT_ALLOWED is a low bit, so it can be combined with the two high-bit values shared
            /// with the other info types.
            /// </summary>
            NOT_ALLOWED = 0x01,
            DISABLED_BY_ADMINISTRATOR = 0x40000000,
            INVALID = 0x80000000
        }

        #region Constructor
        /// <summary>
        /// Devices stays null, so readers must handle a missing list as well as an empty one.
        /// </summary>
        public PredictiveInfo()
        {
            this.ReturnCode = PredictiveInfoReturnCode.INVALID;
        }
        #endregion

        public List<PredictiveDeviceInfo> Devices { get; set; }
        public Alert Alert { get; set; }
        public bool OnlyUnsupportedDevices { get; set; }
        public bool ShowPredictiveScreen { get; set; }
        public bool UpdatedInfo { get; set; }
        public PredictiveInfoReturnCode ReturnCode { get; set; }
    }
}
