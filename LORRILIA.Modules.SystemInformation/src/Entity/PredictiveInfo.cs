/*
 * Predictive result covering all devices: the device list, an alert, three boolean switches and a
 * flags return code. The constructor sets that code to INVALID until a reader sets it.
 */
using LORRILIA.Core.Alerts;
using System;
using System.Collections.Generic;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class PredictiveInfo
    {
        #region Constructors
        public PredictiveInfo()
        {
            ReturnCode = PredictiveInfoReturnCode.INVALID;
        }
        #endregion
        #region Properties
        public List<PredictiveDeviceInfo> Devices  { get; set; }
        public Alert Alert { get; set; }
        public bool OnlyUnsupportedDevices { get; set; }
        public bool ShowPredictiveScreen { get; set; }
        public bool UpdatedInfo { get; set; }
        public PredictiveInfoReturnCode ReturnCode { get; set; }
        #endregion
        #region Enums
        /// <summary>
        /// NOT_ALLOWED is bit 0 (value 1). Combined with DISABLED_BY_ADMINISTRATOR it gives 1 +
        /// 1073741824 = 1073741825, and HasFlag still detects each part.
        /// </summary>
        [Flags]
        public enum PredictiveInfoReturnCode : UInt32
        {
            SUCCESS = 0,
            NOT_ALLOWED = 1 << 0,
            DISABLED_BY_ADMINISTRATOR = 1 << 30,
            INVALID = 1u << 31,
        }
        #endregion
    }
}
