using System.Collections.Generic;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.SystemInformation.Entity;
using Microsoft.Win32;
using LORRILIA.Modules.SystemInformation.Data;
using LORRILIA.Modules.SystemInformation.Entity.Attribute;
using LORRILIA.Modules.SystemInformation.Aspect;
using LORRILIA.Modules.SystemInformation.Enumeration;



namespace LORRILIA.Modules.SystemInformation.Business
{
    [CanExecute]
    [LogAspect]
	class InternetConnectionBusiness : Business<List<LORRILIA.Modules.SystemInformation.Entity.InternetConnection>, IInternetConnectionData>
	{
		#region PublicAttributes

		public static string KeyWindowsRegistry = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Access Connections.exe";

        #endregion


        public InternetConnectionBusiness()
            : base()
		{
			bs = new InternetConnectionData ();
		}

        public InternetConnectionBusiness(IInternetConnectionData data)
            : base(data)
		{

		}

        /// <summary>
        /// return the flag uses on init methods
        /// </summary>
        /// <returns></returns>
		public override CustomFlagsEnum GetFlag()
		{
			return CustomFlagsEnum.Security_ShowInternetConnection;
		}

		[CanExecute]
		public override List<InternetConnection> GetInformation()
		{
			List<InternetConnection> connList = new List<InternetConnection> ();
			connList.AddRange (GetInternetConnections());
			return connList;
		}

		public List<InternetConnection> GetInternetConnections()
		{
			List<InternetConnection> connList = ErrorHandler.getInstance().TryExecute<List<InternetConnection>>(() => bs.GetInternetConnections(), new List<InternetConnection>());
			
			if (connList.Count == 0)
			{
				InternetConnection conn = new InternetConnection();
				conn.DeviceName = string.Empty;
				conn.AdapterType = string.Empty;
				conn.MacAddress = string.Empty;
				conn.ConnectionID = string.Empty;
				conn.Status = NetConnectionStatus.Disconnected.ToString();
				conn.IsConnectedToInternet = bs.IsConnectedToInternet().ToString();
				conn.TypeAccess = string.Empty;
				conn.IP = string.Empty;
				conn.Mask = string.Empty;
				conn.DefaultGateway = string.Empty;
				conn.DNSDomain = string.Empty;
				conn.NetworkType = string.Empty;
				conn.WirelessSecurity = string.Empty;
				conn.WirelessName = string.Empty;
				conn.AccessConnectionPath = bs.GetAccessConnectionPath();
				conn.Speed = string.Empty;
				conn.DHCPServer = string.Empty;
				conn.DHCPEnabled = string.Empty;
				conn.DriverProvider = string.Empty;
				conn.DriverVersion = string.Empty;
				connList.Add(conn);
			}
			
			GetReturnCode(connList);
			return connList;
		}

		private void GetReturnCode(List<InternetConnection> connList)
		{
			foreach (InternetConnection conn in connList)
			{
				if (!IsValid())
				{
					conn.ReturnCode |= InternetConnection.InternetConnectionCodeEnum.DISABLED_BY_ADMINISTRATOR;
				}

				if (!string.IsNullOrEmpty (conn.NetworkType) && !string.IsNullOrEmpty (conn.DeviceName))
                {
					conn.ReturnCode &= (InternetConnection.InternetConnectionCodeEnum)int.MaxValue;
				}
			}
		}

		public List<Dictionary<string, string>> IsConnectedToInternet()
		{
			List<Dictionary<string, string>> returnList = new List<Dictionary<string, string>>();
			Dictionary<string, string> dictionary = new  Dictionary<string, string>();
			bool isConnectToInternet = bs.IsConnectedToInternet();
			dictionary.Add("IsConnectedToInternet", isConnectToInternet.ToString());
			dictionary.Add("DIV", "DIV");

			returnList.Add(dictionary);
			return returnList;
		}

		public enum NetConnectionStatus
		{
			Disconnected = 0,
			Connecting = 1,
			Connected = 2,
			Disconnecting = 3,
			HardwareNotPresent = 4,
			HardwareDisabled = 5,
			HardwareMalfunction = 6,
			MediaDisconnected = 7,
			Authenticating = 8,
			AuthenticationSucceeded = 9,
			AuthenticationFailed = 10,
			InvalidAddress = 11,
			CredentialsRequired = 12
		}
	}
}
