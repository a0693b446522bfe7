namespace LORRILIA.Modules.Support.Entity
{
    internal class DebugInfo
    {
        #region Constructors
        public DebugInfo()
        {
            DebugMode = false;
            VerifyFiles = true;
            ShowHTTPErrorPopup = false;
            EnableFallBack = true;
            AccessibilityEnabled = false;
            SerialNumber = null;
            Product = null;
            BarCode = null;
            PredictiveDebugMode = false;
            BusinessMockPath = "";
            SystemMonitorDebugMode = false;
            SystemMonitorDummyEvents = false;
            TaskServiceFailLevel = 0;
            CanUserChoose = null;
        }
        #endregion
        #region Properties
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
        public bool? CanUserChoose { get; set; }
        #endregion
    }
}
