// Stand-in for the maker's diagnostics command-line tool, run as "ldiag.exe -Mpredictive -Tsmarttool" by
// PredictiveMonitorBusiness: it checks the SMART attributes of each storage device and writes the results to
// %ProgramData%\Evritra\ldiag (under Mono <CommonApplicationData>/Evritra/ldiag), which PredictiveData reads:
// predictive.log (JSON list of {Status, DeviceType, DeviceName, UDI}; Status 0 healthy, 1 failure predicted,
// 2 not supported) and predictive_data.log (JSON list of {DeviceName, UDI, SmartAttributes: [{Attribute, Id,
// Status "Passed"/"Failed", Threshold, Value}]}).
// The devices and their SMART attributes come from the JSON file named by the environment variable
// LORRILIA_PREDICTIVE_DATA: [{DeviceName, DeviceType, UDI, SmartAttributes: [{Attribute, Id, Value, Threshold}]}].
// An attribute fails when its normalized value is at or below its non-zero threshold.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DiagCli
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string dataFile = Environment.GetEnvironmentVariable("LORRILIA_PREDICTIVE_DATA");
            if (!args.Contains("-Mpredictive") || !args.Contains("-Tsmarttool") || string.IsNullOrEmpty(dataFile))
            {
                Console.Error.WriteLine("Usage: LORRILIA_PREDICTIVE_DATA=<devices file> ldiag.exe -Mpredictive -Tsmarttool");
                return 2;
            }

            var devices = new JArray();
            var details = new JArray();
            foreach (JObject disk in JArray.Parse(File.ReadAllText(dataFile)))
            {
                var attributes = new JArray();
                foreach (JObject smart in (JArray)disk["SmartAttributes"] ?? new JArray())
                {
                    int value = (int)smart["Value"];
                    int threshold = (int)smart["Threshold"];
                    attributes.Add(new JObject(
                        new JProperty("Attribute", smart["Attribute"]),
                        new JProperty("Id", smart["Id"]),
                        new JProperty("Status", threshold > 0 && value <= threshold ? "Failed" : "Passed"),
                        new JProperty("Threshold", threshold),
                        new JProperty("Value", value)));
                }
                int status = attributes.Count == 0 ? 2 : attributes.Any(a => (string)a["Status"] == "Failed") ? 1 : 0;
                devices.Add(new JObject(
                    new JProperty("Status", status),
                    new JProperty("DeviceType", disk["DeviceType"]),
                    new JProperty("DeviceName", disk["DeviceName"]),
                    new JProperty("UDI", disk["UDI"])));
                details.Add(new JObject(
                    new JProperty("DeviceName", disk["DeviceName"]),
                    new JProperty("UDI", disk["UDI"]),
                    new JProperty("SmartAttributes", attributes)));
            }

            string logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evritra", "ldiag");
            Directory.CreateDirectory(logPath);
            File.WriteAllText(Path.Combine(logPath, "predictive.log"), devices.ToString(Formatting.None));
            File.WriteAllText(Path.Combine(logPath, "predictive_data.log"), details.ToString(Formatting.None));
            return 0;
        }
    }
}
