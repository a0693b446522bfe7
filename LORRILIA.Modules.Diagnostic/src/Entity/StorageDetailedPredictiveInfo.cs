/*
 * Detailed predictive data for one storage device: its name, its UDI string and a list of SMART
 * attribute entries.
 */
using System;
using System.Collections.Generic;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    internal class StorageDetailedPredictiveInfo
    {
        public String DeviceName { get; set; }
        public String UDI { get; set; }
        public List<DetailedPredictiveSmartAttributesInfo> SmartAttributes { get; set; }
    }
}
