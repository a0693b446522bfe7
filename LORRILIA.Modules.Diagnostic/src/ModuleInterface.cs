using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Core.Interfaces;
using LORRILIA.Core.Validation;
using LORRILIA.Modules.Diagnostic.Business;
using LORRILIA.Modules.Diagnostic.Data;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LORRILIA.Modules.Diagnostic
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
                {"GetPredictiveInfo", GetPredictiveInfo},
                {"UpdatePredictiveInformation", UpdatePredictiveInformation},
                {"CheckPredictiveDisplayRules", CheckPredictiveDisplayRules},
                {"GetSystemMonitorInfo", GetSystemMonitorInfo},
                {"MarkEventAsRead", MarkEventAsRead},
                {"GetDeviceManagerInfo", GetDeviceManagerInfo},
                {"GetStorageDevicesInfo", GetStorageDevicesInfo},
                {"GetMemoryInfo", GetMemoryInfo},
                {"AddDataCollector", AddDataCollector},
                {"RemoveDataCollector", RemoveDataCollector},
                {"GetBatteryInfo", GetBatteryInfo},
                {"GetWarrantyInfo", GetWarrantyInfo},
                {"GetStatusInfo", GetStatusInfo},
                {"GetMainAlerts", GetMainAlerts}
            };
        }

        public bool GetPredictiveInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new PredictiveMonitorBusiness(new DataFactory()).GetInformation(Flag(input, "resetCache")));
        }

        public bool UpdatePredictiveInformation(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new PredictiveMonitorBusiness(new DataFactory()).UpdatePredictiveInformation(Flag(input, "waitForCLI")));
        }

        public bool CheckPredictiveDisplayRules(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new PredictiveMonitorBusiness(new DataFactory()).CheckPredictiveDisplayRules());
        }

        public bool GetSystemMonitorInfo(string inputJson, out string outputJson)
        {
            return RunIfAllowed("SystemMonitor", "ShowSystemMonitor", inputJson, out outputJson,
                input => new SystemMonitorBusiness(new DataFactory()).GetInformation(Flag(input, "resetCache")));
        }

        public bool MarkEventAsRead(string inputJson, out string outputJson)
        {
            return RunIfAllowed("SystemMonitor", "ShowSystemMonitor", inputJson, out outputJson, input =>
            {
                new SystemMonitorBusiness(new DataFactory()).MarkEventAsRead();
                return new JObject();
            });
        }

        public bool GetDeviceManagerInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new DeviceManagerBusiness().GetInformation());
        }

        public bool GetStorageDevicesInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new StorageDeviceMonitorBusiness(new DataFactory()).GetInformation(Flag(input, "resetCache")));
        }

        public bool GetMemoryInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new MemoryMonitorBusiness(new DataFactory()).GetInformation(Flag(input, "resetCache")));
        }

        public bool AddDataCollector(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input =>
            {
                new MemoryMonitorBusiness(new DataFactory()).AddDataCollector(Flag(input, "start"));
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
            return Run(inputJson, out outputJson, input => new BatteryMonitorBusiness(new DataFactory()).GetInformation(Flag(input, "resetCache")));
        }

        public bool GetWarrantyInfo(string inputJson, out string outputJson)
        {
            return RunIfAllowed("Footer", "ShowWarranty", inputJson, out outputJson, input => new WarrantyBusiness().GetInformation(Flag(input, "isRefresh")));
        }

        public bool GetStatusInfo(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input => new StatusBusiness().GetInformation());
        }

        /// <summary>
        /// The main alert of each alert business whose screen is valid.
        /// </summary>
        public bool GetMainAlerts(string inputJson, out string outputJson)
        {
            return Run(inputJson, out outputJson, input =>
            {
                DataFactory dataFactory = new DataFactory();
                IAlertBusiness[] businesses =
                {
                    new PredictiveMonitorBusiness(dataFactory), new SystemMonitorBusiness(dataFactory), new DeviceManagerBusiness(),
                    new StorageDeviceMonitorBusiness(dataFactory), new MemoryMonitorBusiness(dataFactory),
                    new BatteryMonitorBusiness(dataFactory), new WarrantyBusiness()
                };
                List<Alert> alerts = new List<Alert>();
                foreach (IAlertBusiness business in businesses)
                {
                    Alert alert = business.IsValid() ? business.GetMainAlert(StaticFields.AlertsXML) : null;
                    if (alert != null)
                    {
                        alerts.Add(alert);
                    }
                }
                return alerts;
            });
        }

        private static bool Flag(JObject input, string name)
        {
            return (bool?)input[name] ?? false;
        }

        private static bool RunIfAllowed(string category, string policy, string inputJson, out string outputJson, Func<JObject, object> job)
        {
            return PolicyValidation.Allows(category, policy, out outputJson) && Run(inputJson, out outputJson, job);
        }

        private static bool Run(string inputJson, out string outputJson, Func<JObject, object> job)
        {
            try
            {
                JObject input = JObject.Parse(string.IsNullOrEmpty(inputJson) ? "{}" : inputJson);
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
