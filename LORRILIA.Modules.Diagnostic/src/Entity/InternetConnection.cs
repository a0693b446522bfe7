/*
 * Describes one network adapter: its identity, addressing, wireless details and driver. A new
 * instance has an INVALID return code until a producer sets it.
 */
using System;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class InternetConnection
    {
        [Flags]
        public enum InternetConnectionCodeEnum : uint
        {
            SUCCESS = 0x00,
            DISABLED_BY_ADMINISTRATOR = 0x40000000,
            INVALID = 0x80000000
        }

        #region Constructor
        /// <summary>
        /// Only ReturnCode is given a value here. Every string property stays null, and the three
        /// bool properties stay false.
        /// </summary>
        public InternetConnection()
        {
            ReturnCode = InternetConnectionCodeEnum.INVALID;
        }
        #endregion
        #region properties
        public string DeviceName { get; set; }
        public string DeviceId { get; set; }
        public string AdapterType { get; set; }
        public string MacAddress { get; set; }
        public string ConnectionID { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Kept as a string, like DHCPEnabled, rather than as a bool.
        /// </summary>
        public string IsConnectedToInternet { get; set; }
        public string TypeAccess { get; set; }
        public string IP { get; set; }
        public string Mask { get; set; }
        public string DefaultGateway { get; set; }
        public string DNSDomain { get; set; }
        public string NetworkType { get; set; }
        public string WirelessSecurity { get; set; }
        public string WirelessName { get; set; }
        public string AccessConnectionPath { get; set; }
        public string Speed { get; set; }
        public string DHCPServer { get; set; }
        public string DHCPEnabled { get; set; }
        public string DriverProvider { get; set; }
        public string DriverVersion { get; set; }
        /// <summary>
        /// The hardware and software radio states are separate bools, so each can be reported on
        /// its own.
        /// </summary>
        public bool HardwareRadioState { get; set; }
        public bool SoftwareRadioState { get; set; }
        public bool ShowPanel { get; set; }
        public InternetConnectionCodeEnum ReturnCode { get; set; }
        #endregion
    }
}
