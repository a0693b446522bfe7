/*
 * Result of the system monitor check: the SIO code entries found, a raw unsigned return code and
 * an alert.
 */
using System.Collections.Generic;
using LORRILIA.Core.Alerts;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    internal class SystemMonitorInfo
    {
        public List<SIOCodeInfo> Messages { get; set; }
        public uint ReturnCode { get; set; }
        public Alert Alert { get; set; }
    }

}
