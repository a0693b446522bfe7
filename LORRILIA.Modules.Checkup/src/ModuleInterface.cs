using LORRILIA.Core.Helper;
using LORRILIA.Core.Interfaces;
using LORRILIA.Core.Validation;
using LORRILIA.Modules.Checkup.Business;
using LORRILIA.Modules.Checkup.Data;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LORRILIA.Modules.Checkup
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
                {"GetInternetConnectionsInfo", GetInternetConnectionsInfo},
                {"IsConnectedToInternet", IsConnectedToInternet},
                {"GetInitialValuesInfo", GetInitialValuesInfo},
                {"GetMachineInfo", GetMachineInfo},
                {"GetSmbiosInfo", GetSmbiosInfo},
                {"GetProcessorsInfo", GetProcessorsInfo},
                {"GetDebugInfo", GetDebugInfo},
                {"GetProgramSoftwareChangeData", GetProgramSoftwareChangeData},
                {"GetProgramSoftwareChangeDataByDay", GetProgramSoftwareChangeDataByDay},
                {"GetProgramSoftwareChangeDataByMonth", GetProgramSoftwareChangeDataByMonth},
                {"GetSettingsInfo", GetSettingsInfo},
                {"SetSettingsValue", SetSettingsValue},
                {"GetMainAlerts", GetMainAlerts}
            };
        }

        public bool GetStorageDevicesInfo(string inputJson, out string outputJson)
        {
            return Execute(inputJson, out outputJson, input => new StorageDeviceMonitorBusiness(new DataFactory()).GetInformation(ResetCache(input)));
        }

        public bool GetMemoryInfo(string inputJson, out string outputJson)
        {
            return Execute(inputJson, out outputJson, input => new MemoryMonitorBusiness(new DataFactory()).GetInformation(ResetCache(input)));
        }

        public bool AddDataCollector(string inputJson, out string outputJson)
        {
            return Execute(inputJson, out outputJson, input =>
            {
                new MemoryMonitorBusiness(new DataFactory()).AddDataCollector((bool?)input["start"] ?? false);
                return null;
            });
        }

        public bool RemoveDataCollector(string inputJson, out string outputJson)
        {
            return Execute(inputJson, out outputJson, input =>
            {
                new MemoryMonitorBusiness(new DataFactory()).RemoveDataCollector();
                return null;
            });
        }

        public bool GetInternetConnectionsInfo(string inputJson, out string outputJson)
        {
            return Execute(inputJson, out outputJson, input => new InternetConnectionBusiness().GetInformation());
        }

        public bool IsConnectedToInternet(string inputJson, out string outputJson)
        {
            return Execute(inputJson, out outputJson, input => new InternetConnectionBusiness().IsConnectedToInternet());
        }

        public bool GetInitialValuesInfo(string inputJson, out string outputJson)
        {
            return Execute(inputJson, out outputJson, input => new InitialValuesMonitorBusiness(new DataFactory()).GetInformation(ResetCache(input)));
        }

        public bool GetMachineInfo(string inputJson, out string outputJson)
        {
            return Execute(inputJson, out outputJson, input => new MachineMonitorBusiness(new DataFactory()).GetInformation(ResetCache(input)));
        }

        public bool GetSmbiosInfo(string inputJson, out string outputJson)
        {
            return Execute(inputJson, out outputJson, input => new FPSMBiosMonitorBusiness(new DataFactory()).GetInformation(ResetCache(input)));
        }

        public bool GetProcessorsInfo(string inputJson, out string outputJson)
        {
            return Execute(inputJson, out outputJson, input => new ProcessorBusiness().GetInformation());
        }

        public bool GetDebugInfo(string inputJson, out string outputJson)
        {
            return Execute(inputJson, out outputJson, input => new DebugMonitorBusiness(new DataFactory()).GetInformation(ResetCache(input)));
        }

        public bool GetProgramSoftwareChangeData(string inputJson, out string outputJson)
        {
            return Execute(inputJson, out outputJson, input => ConfHistorySoftwareChangeBusiness.GetProgramSoftwareChangeData());
        }

        public bool GetProgramSoftwareChangeDataByDay(string inputJson, out string outputJson)
        {
            return Execute(inputJson, out outputJson, input =>
                ConfHistorySoftwareChangeBusiness.GetProgramSoftwareChangeDataByDay((string)input["day"], (string)input["month"], (string)input["year"]));
        }

        public bool GetProgramSoftwareChangeDataByMonth(string inputJson, out string outputJson)
        {
            return Execute(inputJson, out outputJson, input =>
                ConfHistorySoftwareChangeBusiness.GetProgramSoftwareChangeDataByMonth((string)input["month"], (string)input["year"]));
        }

        public bool GetSettingsInfo(string inputJson, out string outputJson)
        {
            return ExecuteIfAllowed("Settings", "ShowSettings", inputJson, out outputJson, input => new SettingsMonitorBusiness(new DataFactory()).GetInformation(ResetCache(input)));
        }

        public bool SetSettingsValue(string inputJson, out string outputJson)
        {
            return ExecuteIfAllowed("Settings", "ShowSettings", inputJson, out outputJson, input =>
            {
                new SettingsMonitorBusiness(new DataFactory()).SetSettingsValue((string)input["key"], (string)input["value"]);
                return null;
            });
        }

        /// <summary>
        /// The main alert of each alert business that is valid here, against the known alerts of alerts.xml.
        /// </summary>
        public bool GetMainAlerts(string inputJson, out string outputJson)
        {
            return Execute(inputJson, out outputJson, input =>
            {
                DataFactory dataFactory = new DataFactory();
                IAlertBusiness[] alertBusinesses =
                {
                    new StorageDeviceMonitorBusiness(dataFactory),
                    new MemoryMonitorBusiness(dataFactory),
                    new SystemMonitorBusiness(dataFactory)
                };
                return alertBusinesses.Where(b => b.IsValid()).Select(b => b.GetMainAlert(StaticFields.AlertsXML)).Where(a => a != null).ToList();
            });
        }

        private static bool ResetCache(JObject input)
        {
            return (bool?)input["resetCache"] ?? false;
        }

        private static bool ExecuteIfAllowed(string category, string policy, string inputJson, out string outputJson, Func<JObject, object> method)
        {
            return PolicyValidation.Allows(category, policy, out outputJson) && Execute(inputJson, out outputJson, method);
        }

        /// <summary>
        /// Runs a method on the input JSON and returns its result as JSON (true), or the error's message (false).
        /// </summary>
        private static bool Execute(string inputJson, out string outputJson, Func<JObject, object> method)
        {
            try
            {
                object result = method(JObject.Parse(string.IsNullOrEmpty(inputJson) ? "{}" : inputJson));
                outputJson = result == null ? "{}" : JsonHelper.ToJson(result);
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
