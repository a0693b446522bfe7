/*
 * Defines category and severity enums for SIO messages and a result type that holds those
 * messages, a return code and an alert. In each enum, NONE is -1, so the named values count up
 * from 0; for example, THERMALS is 6 and CATASTROPHIC_ERROR is 3.
 */
using System.Collections.Generic;

namespace LORRILIA.Modules.Checkup.Entity
{
    public enum SIOCategoryEnum
    {
        NONE = -1,
        BIOS, FANS, FPIO, POWER_SUPPLY, SYSTEM, SYSTEM_VOLTAGE, THERMALS
    }

    public enum SIOTypeEnum
    {
        NONE = -1,
        INFORMATIONAL, WARNING, ERROR, CATASTROPHIC_ERROR
    }

    class SystemMonitorInfo
    {
        public List<SIOCodeInfo> Messages { get; set; }
        /// <summary>
        /// Unlike the snapshot and storage types, this return code is a plain uint with no flags
        /// enum.
        /// </summary>
        public uint ReturnCode { get; set; }
        public LORRILIA.Core.Alerts.Alert Alert { get; set; }
    }
}
