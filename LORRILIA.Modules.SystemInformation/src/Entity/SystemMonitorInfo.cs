/*
 * Holds a list of SIO code messages, an optional alert and a return code. The code is a plain uint
 * rather than a typed enum, and it stays 0 until assigned.
 */
using LORRILIA.Core.Alerts;
using System.Collections.Generic;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class SystemMonitorInfo
    {
        public List<SIOCodeInfo> Messages { get; set; }
        public uint ReturnCode { get; set; }
        public Alert Alert { get; set; }
    }    
}
