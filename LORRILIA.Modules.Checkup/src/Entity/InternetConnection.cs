/*
 * Describes one network adapter and its connection, almost entirely as strings, plus three
 * booleans and a flag-style return code. The constructor sets ReturnCode to INVALID, and it stays
 * INVALID until a caller assigns another value.
 */
using System;
using LORRILIA.Core.Alerts;

namespace LORRILIA.Modules.Checkup.Entity
{
    class InternetConnection
    {
        /// <summary>
        /// SUCCESS is zero, and the other two values use bits 30 and 31 so they can be combined
        /// with lower bits. HasFlag(SUCCESS) is true for any value, because zero has no bits to
        /// test.
        /// </summary>
        [Flags]
        public enum InternetConnectionCodeEnum : uint
        {
            SUCCESS = 0,
            DISABLED_BY_ADMINISTRATOR = 1 << 30, //1073741824
            INVALID = 1u << 31 //2147483648
        }

        public InternetConnection() {
            ReturnCode = InternetConnectionCodeEnum.INVALID;
        }

        public String DeviceName { get; set; }
        public String DeviceId { get; set; }
        public String AdapterType { get; set; }
        public String MacAddress { get; set; }
        public String ConnectionID { get; set; }
        public String Status { get; set; }
        /// <summary>
        /// Connectivity is kept as text here, not as a boolean.
        /// </summary>
        public String IsConnectedToInternet { get; set; }
        public String TypeAccess { get; set; }
        public String IP { get; set; }
        public String Mask { get; set; }
        public String DefaultGateway { get; set; }
        public String DNSDomain { get; set; }
        public String NetworkType { get; set; }
        public String WirelessSecurity { get; set; }
        public String WirelessName { get; set; }
        public String AccessConnectionPath { get; set; }
        public String Speed { get; set; }
        public String DHCPServer { get; set; }
        public String DHCPEnabled { get; set; }
        public String DriverProvider { get; set; }
        public String DriverVersion { get; set; }
        public Boolean HardwareRadioState { get; set; }
        public Boolean SoftwareRadioState { get; set; }
        public bool ShowPanel { get; set; }
        public InternetConnectionCodeEnum ReturnCode { get; set; }
    }
}
