using System;
using System.Collections.Generic;
using LORRILIA.Core.Helper;
using LORRILIA.Core.Interfaces;
using LORRILIA.Modules.Security.Business;
using Newtonsoft.Json.Linq;

namespace LORRILIA.Modules.Security
{
    public class ModuleInterface : IModule
    {
        public IDictionary<string, ModuleMethod> GetMethods()
        {
            return new Dictionary<string, ModuleMethod>
            {
                {"GetInternetConnectionsInfo", GetInternetConnectionsInfo },
                {"IsConnectedToInternet", IsConnectedToInternet },
            };
        }

        public bool GetInternetConnectionsInfo(string inputJson, out string outputJson)
        {
            return Run(out outputJson, () => new InternetConnectionBusiness().GetInformation());
        }

        public bool IsConnectedToInternet(string inputJson, out string outputJson)
        {
            return Run(out outputJson, () => new InternetConnectionBusiness().IsConnectedToInternet());
        }

        private static bool Run(out string outputJson, Func<object> job)
        {
            try
            {
                outputJson = JsonHelper.ToJson(job());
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
