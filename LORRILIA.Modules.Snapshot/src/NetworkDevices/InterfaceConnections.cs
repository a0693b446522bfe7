using System;
using System.Collections.Generic;
using LORRILIA.Core;

namespace LORRILIA.Modules.Snapshot.NetworkDevices
{
	/// <summary>
	/// Contains methods to get network connections information
	/// </summary>
	public class InterfaceConnections
	{
		/// <summary>
		/// Get internet connection list
		/// </summary>
		/// <returns>List of InternetConnection</returns>
		public virtual List<InternetConnection> GetInternetConnections()
		{
			var comm = new InternetConnectionData();
			var connList = comm.GetInternetConnections();
			if (connList.Count == 0)
			{
				var conn = new InternetConnection
				{
					DeviceName = string.Empty,
					AdapterType = string.Empty,
					MacAddress = string.Empty,
					ConnectionID = string.Empty,
					Status = Loader.NetConnectionStatus.Disconnected.ToString(),
					IsConnectedToInternet = comm.IsConnectedToInternet().ToString(),
					TypeAccess = string.Empty,
					IP = string.Empty,
					Mask = string.Empty,
					DefaultGateway = string.Empty,
					DNSDomain = string.Empty,
					NetworkType = string.Empty,
					WirelessSecurity = string.Empty,
					WirelessName = string.Empty,
					AccessConnectionPath = comm.GetAccessConnectionPath(),
					Speed = string.Empty,
					DHCPServer = string.Empty,
					DHCPEnabled = string.Empty,
					DriverProvider = string.Empty,
					DriverVersion = string.Empty
				};
				connList.Add(conn);
			}
			GetReturnCode(connList);
			return connList;
		}

		/// <summary>
		/// Get bluetooth connection list
		/// </summary>
		/// <returns>List of InternetConnection</returns>
		public virtual List<InternetConnection> GetBluetoothConnections()
		{
			var result = new List<InternetConnection>();
			try
			{
				var connections = BluetoothRfCommAdapter.GetConnections();
				foreach (var connection in connections)
				{
					var conn = new InternetConnection
					{
						DeviceName = connection.FriendlyName,
						DriverProvider = connection.DriverProvider,
						DriverVersion = connection.DriverVersion,
						AdapterType = string.Empty,
						MacAddress = string.Empty,
						ConnectionID = string.Empty,
						Status = string.Empty,
						IsConnectedToInternet = string.Empty,
						TypeAccess = string.Empty,
						IP = string.Empty,
						Mask = string.Empty,
						DefaultGateway = string.Empty,
						DNSDomain = string.Empty,
						NetworkType = string.Empty,
						WirelessSecurity = string.Empty,
						WirelessName = string.Empty,
						AccessConnectionPath = string.Empty,
						Speed = string.Empty,
						DHCPServer = string.Empty,
						DHCPEnabled = string.Empty
					};
					result.Add(conn);
				}
			}
			catch (Exception ex)
			{
				Logger.GetInstance().Warn("It was not possible to retrieve RfComm network card:" + ex.Message);
			}
			return result;
		}

		/// <summary>
		/// GetReturnCode
		/// </summary>
		/// <param name="connList">Internet connection lisr</param>
		private void GetReturnCode(List<InternetConnection> connList)
		{
			foreach (var conn in connList)
			{
				if (!string.IsNullOrEmpty(conn.NetworkType) && !string.IsNullOrEmpty(conn.DeviceName))
				{
					//it's wireless
					conn.ReturnCode &= InternetConnection.InternetConnectionCodeEnum.MASK;
				}
			}
		}
	}
}
