/*
 * A device name and UDI paired with its list of detailed attribute readings.
 */
using System.Collections.Generic;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class StorageDetailedPredictiveInfo
    {
        public string DeviceName { get; set; }
        public string UDI { get; set; }
        public List<DetailedPredictiveSmartAttributesInfo> SmartAttributes { get; set; }
    }
}
