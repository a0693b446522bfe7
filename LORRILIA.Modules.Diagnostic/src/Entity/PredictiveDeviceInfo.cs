/*
 * One drive's predictive status as an integer, with its type, name, UDI, failed attributes and an
 * alert.
 */
using LORRILIA.Core.Alerts;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class PredictiveDeviceInfo
    {
        public int Status { get; set; }
        public string DeviceType { get; set; }
        public string DeviceName { get; set; }
        public string UDI { get; set; }
        public Alert Alert { get; set; }
        public string FailedAttributes { get; set; }
    }
}
