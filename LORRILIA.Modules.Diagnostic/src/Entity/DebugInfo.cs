/*
 * Holds debug and test switches, optional serial, product and bar code values, and a mock path for
 * business data.
 */
namespace LORRILIA.Modules.Diagnostic.Entity
{
    class DebugInfo
    {
        #region Constructor
        /// <summary>
        /// Only VerifyFiles and EnableFallBack start true. SerialNumber, Product and BarCode start
        /// null, while BusinessMockPath starts as an empty string. TaskServiceFailLevel starts at
        /// 0.
        /// </summary>
        public DebugInfo()
        {
            this.DebugMode = false;
            this.VerifyFiles = true;
            this.ShowHTTPErrorPopup = false;
            this.EnableFallBack = true;
            this.AccessibilityEnabled = false;
            this.SerialNumber = null;
            this.Product = null;
            this.BarCode = null;
            this.PredictiveDebugMode = false;
            this.BusinessMockPath = "";
            this.SystemMonitorDebugMode = false;
            this.SystemMonitorDummyEvents = false;
            this.TaskServiceFailLevel = 0;
        }
        #endregion

        public bool DebugMode { get; set; }
        public bool VerifyFiles { get; set; }
        public bool ShowHTTPErrorPopup { get; set; }
        public bool EnableFallBack { get; set; }
        public bool AccessibilityEnabled { get; set; }
        public string SerialNumber { get; set; }
        public string Product { get; set; }
        public string BarCode { get; set; }
        public bool PredictiveDebugMode { get; set; }
        public string BusinessMockPath { get; set; }
        public bool SystemMonitorDebugMode { get; set; }
        public bool SystemMonitorDummyEvents { get; set; }
        public int TaskServiceFailLevel { get; set; }

    }
}
