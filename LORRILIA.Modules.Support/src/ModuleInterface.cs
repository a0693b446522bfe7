using System;
using System.Collections.Generic;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Core.Interfaces;
using LORRILIA.Core.Validation;
using LORRILIA.Modules.Support.Business;
using LORRILIA.Modules.Support.Data;
using Newtonsoft.Json.Linq;

namespace LORRILIA.Modules.Support
{
    public class ModuleInterface : IModule
    {
        public IDictionary<string, ModuleMethod> GetMethods()
        {
            return new Dictionary<string, ModuleMethod>
            {
                {"GetWarrantyInfo", GetWarrantyInfo },
                {"GetProductRegistrationInfo", GetProductRegistrationInfo },
                {"RunRegistrationTool", RunRegistrationTool },
                {"RunMetroApp", RunMetroApp },
                {"GetSystemMonitorInfo", GetSystemMonitorInfo },
                {"MarkEventAsRead", MarkEventAsRead },
                {"GetSettingsInfo", GetSettingsInfo },
                {"SetSettingsValue", SetSettingsValue },
                {"GetMainAlerts", GetMainAlerts },
            };
        }

        // {"isRefresh": true} asks the warranty server even when the settings hold a cached warranty.
        public bool GetWarrantyInfo(string inputJson, out string outputJson)
        {
            return Run("Footer", "ShowWarranty", inputJson, out outputJson,
                input => new WarrantyBusiness().GetInformation(ReadBool(input, "isRefresh")));
        }

        // {"forced": true} asks the registration server even when the settings hold a registration date.
        public bool GetProductRegistrationInfo(string inputJson, out string outputJson)
        {
            return Run(null, null, inputJson, out outputJson,
                input => new ProductRegistrationBusiness { forced = ReadBool(input, "forced") }.GetInformation());
        }

        public bool RunRegistrationTool(string inputJson, out string outputJson)
        {
            return Run(null, null, inputJson, out outputJson, input =>
            {
                new ProductRegistrationBusiness().RunRegistrationTool();
                return new JObject();
            });
        }

        public bool RunMetroApp(string inputJson, out string outputJson)
        {
            return Run(null, null, inputJson, out outputJson, input =>
            {
                new ProductRegistrationBusiness().RunMetroApp();
                return new JObject();
            });
        }

        public bool GetSystemMonitorInfo(string inputJson, out string outputJson)
        {
            return Run("SystemMonitor", "ShowSystemMonitor", inputJson, out outputJson,
                input => new SystemMonitorBusiness(new DataFactory()).GetInformation(ReadBool(input, "resetCache")));
        }

        public bool MarkEventAsRead(string inputJson, out string outputJson)
        {
            return Run("SystemMonitor", "ShowSystemMonitor", inputJson, out outputJson, input =>
            {
                new SystemMonitorBusiness(new DataFactory()).MarkEventAsRead();
                return new JObject();
            });
        }

        public bool GetSettingsInfo(string inputJson, out string outputJson)
        {
            return Run("Settings", "ShowSettings", inputJson, out outputJson,
                input => new SettingsMonitorBusiness(new DataFactory()).GetInformation(ReadBool(input, "resetCache")));
        }

        // {"key": "AlertWarrantyPerformance", "value": "1"}
        public bool SetSettingsValue(string inputJson, out string outputJson)
        {
            return Run("Settings", "ShowSettings", inputJson, out outputJson, input =>
            {
                new SettingsMonitorBusiness(new DataFactory()).SetSettingsValue((string)input["key"], (string)input["value"]);
                return new JObject();
            });
        }

        // The main alert of each alert business that is valid and whose alerts the policies allow.
        public bool GetMainAlerts(string inputJson, out string outputJson)
        {
            return Run(null, null, inputJson, out outputJson, input =>
            {
                List<Alert> alerts = new List<Alert>();
                AddMainAlert(alerts, "Footer", "ShowWarranty", new WarrantyBusiness());
                AddMainAlert(alerts, null, null, new ProductRegistrationBusiness());
                AddMainAlert(alerts, "SystemMonitor", "ShowSystemMonitorAlerts", new SystemMonitorBusiness(new DataFactory()));
                return alerts;
            });
        }

        private static void AddMainAlert(List<Alert> alerts, string category, string policy, IAlertBusiness business)
        {
            if ((category == null || HasAccess(category, policy)) && business.IsValid())
            {
                Alert alert = business.GetMainAlert(StaticFields.AlertsXML);
                if (alert != null)
                {
                    alerts.Add(alert);
                }
            }
        }

        private static bool HasAccess(string category, string policy)
        {
            return ValidationHelper.UserHasAccess(category, policy, new[] { PolicyState.Enabled, PolicyState.Undefined });
        }

        private static bool ReadBool(JObject input, string name)
        {
            return (bool?)input[name] ?? false;
        }

        // Checks the policy (as PolicyValidation would), runs the job on the parsed input and answers its result as JSON.
        private static bool Run(string category, string policy, string inputJson, out string outputJson, Func<JObject, object> job)
        {
            try
            {
                if (category != null && !PolicyValidation.Allows(category, policy, out outputJson))
                {
                    return false;
                }
                outputJson = JsonHelper.ToJson(job(JObject.Parse(string.IsNullOrEmpty(inputJson) ? "{}" : inputJson)));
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
