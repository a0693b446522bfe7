using System;

namespace LORRILIA.Modules.Snapshot.NetworkDevices
{
    /// <summary>
    /// Internet Connection class
    /// </summary>
    public class InternetConnection
    {
        /// <summary>
        /// The code result enum
        /// </summary>
        [FlagsAttribute]
        public enum InternetConnectionCodeEnum : uint
        {
            /// <summary>
            /// The internet connection was found with success
            /// </summary>
            SUCCESS = 0x00000000, // success

            /// <summary>
            /// The internet connection was not found because it is disabled by administrator
            /// </summary>
            DISABLED_BY_ADMINISTRATOR = 0x40000000, // legacy, keep to avoid disrupting FE

            /// <summary>
            /// The internet connection was not found because is was an error or has not been activated yet
            /// </summary>
            INVALID = 0x80000000, // invalid

            /// <summary>
            /// Every code but INVALID: a connection read in full is kept with "&amp;= MASK"
            /// </summary>
            MASK = 0x7FFFFFFF,
        };

        /// <summary>
        /// DefautGateway
        /// </summary>
        public string DefaultGateway { get; set; }

        /// <summary>
        /// DeviceName
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// DeviceId
        /// </summary>
        public string DeviceId { get; set; }

        /// <summary>
        /// DHCPEnabled
        /// </summary>
        public string DHCPEnabled { get; set; }

        /// <summary>
        /// DHCPServer
        /// </summary>
        public string DHCPServer { get; set; }

        /// <summary>
        /// DNSDomain
        /// </summary>
        public string DNSDomain { get; set; }

        /// <summary>
        /// AccessConnectionPath
        /// </summary>
        public string AccessConnectionPath { get; set; }

        /// <summary>
        /// ConnectionId
        /// </summary>
        public string ConnectionID { get; set; }

        /// <summary>
        /// Status
        /// </summary>
        public string Status { get; set; }

        /// <summary>
        /// IsConnectedToInternet
        /// </summary>
        public string IsConnectedToInternet { get; set; }

        /// <summary>
        /// TypeAccess
        /// </summary>
        public string TypeAccess { get; set; }

        /// <summary>
        /// IP
        /// </summary>
        public string IP { get; set; }

        /// <summary>
        /// DriverProvider
        /// </summary>
        public string DriverProvider { get; set; }

        /// <summary>
        /// DriverVersion
        /// </summary>
        public string DriverVersion { get; set; }

        /// <summary>
        /// Mask
        /// </summary>
        public string Mask { get; set; }

        /// <summary>
        /// MacAddress
        /// </summary>
        public string MacAddress { get; set; }

        /// <summary>
        /// NetworkType
        /// </summary>
        public string NetworkType { get; set; }

        /// <summary>
        /// WirelessSecurity
        /// </summary>
        public string WirelessSecurity { get; set; }

        /// <summary>
        /// WirelessName
        /// </summary>
        public string WirelessName { get; set; }

        /// <summary>
        /// Speed
        /// </summary>
        public string Speed { get; set; }

        /// <summary>
        /// AdapterType
        /// </summary>
        public string AdapterType { get; set; }

        /// <summary>
        /// HardwareRadioState
        /// </summary>
        public bool HardwareRadioState { get; set; }

        /// <summary>
        /// SoftwareRadioState
        /// </summary>
        public bool SoftwareRadioState { get; set; }

        ///<summary>
        /// Show Panel
        /// </summary>
        public bool ShowPanel { get; set; }

        ///<summary>
        /// ReturnCode
        /// </summary>
        public InternetConnectionCodeEnum ReturnCode { get; set; }

        public InternetConnection()
        {
            ReturnCode = InternetConnection.InternetConnectionCodeEnum.INVALID;
        }
    }
}
