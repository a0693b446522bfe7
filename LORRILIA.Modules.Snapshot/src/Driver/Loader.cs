using System.Management;
using System.Text.RegularExpressions;
using LORRILIA.Core;
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.Snapshot.Driver
{
    static class Loader
    {
        public static ManagementObjectCollection GetInfoById(string id)
        {
            var deviceId  = Regex.Replace(id, @"(^|[^\\])\\([^\\]|$)",
                                                      @"$1\\$2").Replace("'", "\\'");
            const string queryDriver = "SELECT * FROM Win32_PnPSignedDriver WHERE DeviceId = '{0}'";
            var deviceDrive = string.Format(queryDriver, deviceId);

            var driverManagement = new ManagementObjectSearcher(@"root\CIMV2", deviceDrive);
            ManagementObjectCollection resultCollectionDriver = null;
            try
            {
                resultCollectionDriver = driverManagement.Get();
            }
            catch (System.Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
            return resultCollectionDriver;
        }
    }
}
