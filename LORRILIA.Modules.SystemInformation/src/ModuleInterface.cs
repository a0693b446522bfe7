using System;
using System.Collections.Generic;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Core.Interfaces;
using LORRILIA.Core.Validation;
using LORRILIA.Modules.SystemInformation.Business;
using LORRILIA.Modules.SystemInformation.Data;
using Newtonsoft.Json.Linq;

namespace LORRILIA.Modules.SystemInformation
{
    public class ModuleInterface : IModule
    {
        /// <summary>
        /// Defines all methods that are exported by the module.
        /// The key is its name and the value is the method.
        /// </summary>
        public IDictionary<string, ModuleMethod> GetMethods()
        {
            return new Dictionary<string, ModuleMethod>
            {
                {"GetStorageDevicesInfo", GetStorageDevicesInfo},
                {"GetMemoryInfo", GetMemoryInfo},
                {"AddDataCollector", AddDataCollector},
                {"RemoveDataCollector", RemoveDataCollector},
                {"GetBatteryInfo", GetBatteryInfo},
                {"GetBackupInfo", GetBackupInfo},
                {"RunOKR", RunOKR},
                {"RunFH", RunFH},
                {"GetSoftwareUpdatesInfo", GetSoftwareUpdatesInfo},
                {"GetDeviceManagerInfo", GetDeviceManagerInfo},
                {"GetProductRegistrationInfo", GetProductRegistrationInfo},
                {"RunRegistrationTool", RunRegistrationTool},
                {"RunMetroApp", RunMetroApp},
                {"GetWarrantyInfo", GetWarrantyInfo},
                {"GetSystemMonitorInfo", GetSystemMonitorInfo},
                {"MarkEventAsRead", MarkEventAsRead},
                {"GetSettingsInfo", GetSettingsInfo},
                {"SetSettingsValue", SetSettingsValue},
                {"GetUserSettingsInfo", GetUserSettingsInfo},
                {"GetStatusInfo", GetStatusInfo},
                {"GetMainAlerts", GetMainAlerts}
            };
        }

        public bool GetStorageDevicesInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new StorageDeviceMonitorBusiness(new DataFactory()).GetInformation(ResetCache(input)));
        }

        public bool GetMemoryInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new MemoryMonitorBusiness(new DataFactory()).GetInformation(ResetCache(input)));
        }

        public bool AddDataCollector(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input =>
            {
                new MemoryMonitorBusiness(new DataFactory()).AddDataCollector((bool?)input["start"] ?? false);
                return new JObject();
            });
        }

        public bool RemoveDataCollector(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input =>
            {
                new MemoryMonitorBusiness(new DataFactory()).RemoveDataCollector();
                return new JObject();
            });
        }

        public bool GetBatteryInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new BatteryMonitorBusiness(new DataFactory()).GetInformation(ResetCache(input)));
        }

        public bool GetBackupInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new BackupBusiness().GetInformation());
        }

        public bool RunOKR(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => BackupBusiness.RunOKR());
        }

        public bool RunFH(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new JObject
            {
                {"Output", BackupData.RunFH((bool?)input["is64BitOS"] ?? false)}
            });
        }

        public bool GetSoftwareUpdatesInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new SoftwareUpdateBusiness().GetInformation());
        }

        public bool GetDeviceManagerInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new DeviceManagerBusiness().GetInformation());
        }

        public bool GetProductRegistrationInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new ProductRegistrationBusiness { forced = (bool?)input["forced"] ?? false }.GetInformation());
        }

        public bool RunRegistrationTool(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input =>
            {
                new ProductRegistrationBusiness().RunRegistrationTool();
                return new JObject();
            });
        }

        public bool RunMetroApp(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input =>
            {
                new ProductRegistrationBusiness().RunMetroApp();
                return new JObject();
            });
        }

        public bool GetWarrantyInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, "Footer", "ShowWarranty", input => new WarrantyBusiness().GetInformation((bool?)input["isRefresh"] ?? false));
        }

        public bool GetSystemMonitorInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, "SystemMonitor", "ShowSystemMonitor", input => new SystemMonitorBusiness(new DataFactory()).GetInformation(ResetCache(input)));
        }

        public bool MarkEventAsRead(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, "SystemMonitor", "ShowSystemMonitor", input =>
            {
                new SystemMonitorBusiness(new DataFactory()).MarkEventAsRead();
                return new JObject();
            });
        }

        public bool GetSettingsInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, "Settings", "ShowSettings", input => new SettingsMonitorBusiness(new DataFactory()).GetInformation(ResetCache(input)));
        }

        public bool SetSettingsValue(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, "Settings", "ShowSettings", input =>
            {
                new SettingsMonitorBusiness(new DataFactory()).SetSettingsValue((string)input["key"], (string)input["value"]);
                return new JObject();
            });
        }

        public bool GetUserSettingsInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new UserSettingsBusiness().GetInformation());
        }

        public bool GetStatusInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new StatusBusiness().GetInformation());
        }

        /// <summary>
        /// The main alert of each alert business that is valid, written to alerts.xml.
        /// </summary>
        public bool GetMainAlerts(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input =>
            {
                DataFactory dataFactory = new DataFactory();
                IAlertBusiness[] businesses =
                {
                    new StorageDeviceMonitorBusiness(dataFactory), new MemoryMonitorBusiness(dataFactory), new BatteryMonitorBusiness(dataFactory),
                    new BackupBusiness(), new SoftwareUpdateBusiness(), new DeviceManagerBusiness(), new ProductRegistrationBusiness(),
                    new WarrantyBusiness(), new SystemMonitorBusiness(dataFactory)
                };
                List<Alert> mainAlerts = new List<Alert>();
                foreach (IAlertBusiness business in businesses)
                {
                    Alert alert = business.IsValid() ? business.GetMainAlert(StaticFields.AlertsXML) : null;
                    if (alert != null)
                    {
                        mainAlerts.Add(alert);
                    }
                }
                AlertFileWriter.CreateAlertFile(mainAlerts);
                return mainAlerts;
            });
        }

        private static bool ResetCache(JObject input)
        {
            return (bool?)input["resetCache"] ?? false;
        }

        private static bool Run(string inputJson, out string outputJson, string category, string policy, Func<JObject, object> job)
        {
            // PolicyValidation is not woven in: the method checks the policy as the aspect would.
            return PolicyValidation.Allows(category, policy, out outputJson) && Run(inputJson, out outputJson, job);
        }

        private static bool Run(string inputJson, out string outputJson, Func<JObject, object> job)
        {
            try
            {
                JObject input = string.IsNullOrEmpty(inputJson) ? new JObject() : JObject.Parse(inputJson);
                outputJson = JsonHelper.ToJson(job(input));
                return true;
            }
            catch (Exception ex)
            {
                outputJson = new JObject { { "Message", ex.Message } }.ToString();
                return false;
            }
        }
    }
}
