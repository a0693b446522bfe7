using System.Collections.Generic;
using System.Management;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Snapshot.Driver;

namespace LORRILIA.Modules.Snapshot.Mouse
{
    public class Mouse
    {

		/// <summary>
		/// GetMouse
		/// </summary>
		/// <returns>List of mouses</returns>

		public static List<Dictionary<string, string>> GetMouse()
        {
			List<Dictionary<string, string>> dict = new List<Dictionary<string, string>>();

			string wmiQuery = "SELECT * FROM Win32_PointingDevice";

			ManagementObjectSearcher query = new ManagementObjectSearcher("root\\CIMV2", wmiQuery);

			ManagementObjectCollection queryCollection = query.Get();
			foreach (ManagementObject mo in queryCollection)
			{
				var properties = new Dictionary<string, string>();
				var deviceId = StringHelper.GetValue(mo["DeviceId"]);
				properties["DeviceId"] = deviceId;
				properties["Name"] = StringHelper.GetValue(mo["Name"]);
				properties["Manufacturer"] = StringHelper.GetValue(mo["Manufacturer"]);
				properties["DeviceVersion"] = StringHelper.GetValue(string.Empty);

					GetDriverInformation(deviceId, properties);
				properties["DIV"] = "DIV";
				dict.Add(properties);
			}
			return dict;
		}

		/// <summary>
		/// GetDriverInformation
		/// </summary>
		/// <param name="deviceId">ID device </param>
		/// <param name="properties">Properties </param>
		private static void GetDriverInformation(string deviceId, Dictionary<string, string> properties)
		{
			var drivers = Driver.Loader.GetInfoById(deviceId);
			if (drivers != null)
			{
				foreach (ManagementObject driver in drivers)
				{
					var driverDateText = StringHelper.GetValue(driver["DriverDate"]);
					System.DateTime driverDate;

					properties["DriverVersion"] = StringHelper.GetValue(driver["DriverVersion"]);
					if (driverDateText.Length >= 8 && System.DateTime.TryParseExact(driverDateText.Substring(0, 8),
						"yyyyMMdd", new System.Globalization.CultureInfo("en-US"), System.Globalization.DateTimeStyles.None, out driverDate))
						properties["DriverVersion"] += " " + driverDate.ToString("MM-dd-yyyy");
					properties["Driver"] = StringHelper.GetValue(driver["InfName"]);
					properties["DriverPath"] = StringHelper.GetValue(string.Empty);
					break;
				}
			}
		}

	}

}
