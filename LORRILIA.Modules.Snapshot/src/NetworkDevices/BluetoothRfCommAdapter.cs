using System.Collections.Generic;
using System.Linq;
using LORRILIA.Core.Windows.Registry;

namespace LORRILIA.Modules.Snapshot.NetworkDevices
{
	public class BluetoothRfCommAdapter
	{
		private sealed class Registry
		{
			public class Key : GenericKey<Key>
			{
				#region Sub Keys
				public Key SYSTEM
				{
					get { return NewSubKey("SYSTEM", this); }
				}

				public Key CurrentControlSet
				{
					get { return NewSubKey("CurrentControlSet", this); }
				}

				public Key services
				{
					get { return NewSubKey("services", this); }
				}

				public Key Control
				{
					get { return NewSubKey("Control", this); }
				}

				public Key Class
				{
					get { return NewSubKey("Class", this); }
				}

				public Key BthEnum
				{
					get { return NewSubKey("BthEnum", this); }
				}

				public Key Enum
				{
					get { return NewSubKey("Enum", this); }
				}

				public Key BTH
				{
					get { return NewSubKey("BTH", this); }
				}

				public Key MS_RFCOMM
				{
					get { return NewSubKey("MS_RFCOMM", this); }
				}

				#endregion

				#region Values
				public int Count
				{
					get { return GetValue<int>("Count"); }
				}

				public string FriendlyName
				{
					get { return GetValue<string>("FriendlyName"); }
				}

				public string Driver
				{
					get { return GetValue<string>("Driver"); }
				}

				public string ProviderName
				{
					get { return GetValue<string>("ProviderName"); }
				}

				public string DriverVersion
				{
					get { return GetValue<string>("DriverVersion"); }
				}

				#endregion
			}

			public Registry()
				: base()
			{
			}
		}

		public string FriendlyName { get; set; }

		public string DriverVersion { get; set; }

		public string DriverProvider { get; set; }

		public static List<BluetoothRfCommAdapter> GetConnections()
		{
			List<string> btDeviceIds = GetDeviceIds();
			var result = new List<BluetoothRfCommAdapter>();
			Registry.Key btRfMs, device, driverPath;

			foreach (var deviceId in btDeviceIds)
			{
				btRfMs = Registry.Key.LocalMachine.SYSTEM.CurrentControlSet.Enum.BTH.MS_RFCOMM;
				device = btRfMs.NewSubKey(deviceId, btRfMs);
				driverPath = Registry.Key.LocalMachine.SYSTEM.CurrentControlSet.Control.Class;
				var driver = btRfMs.NewSubKey(device.Driver, driverPath);

				result.Add(new BluetoothRfCommAdapter
				{
					FriendlyName = device.FriendlyName,
					DriverVersion = driver.DriverVersion,
					DriverProvider = driver.ProviderName
				});
			}

			return result;
		}

		private static List<string> GetDeviceIds()
		{
			var btEnumSubKeys = Registry.Key.LocalMachine.SYSTEM.CurrentControlSet.services.BthEnum.Enum;
			var count = btEnumSubKeys.Count;
			List<string> result = new List<string>();

			for (var i = 0; i < count; i++)
			{
				//here path similar to "BTH\MS_RFCOMM\7&xxxxxxxx&0&BluetoothDevice_xxxxxxxxxxxx_C00000000"
				var path = btEnumSubKeys.GetValue<string>(i.ToString());
				var split = path.Split('\\');
				if (split.Count() > 2 && split[1].Contains("RFCOMM"))
				{
					result.Add(split[2]);
				}
			}

			return result;
		}
	}
}
