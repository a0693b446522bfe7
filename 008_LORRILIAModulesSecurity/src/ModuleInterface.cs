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
            try
            {
                outputJson = JsonHelper.ToJson(new InternetConnectionBusiness().GetInformation());
                return true;
            }
            catch (System.Exception ex)
            {
                outputJson = new JObject { { "Message", ex.Message } }.ToString();
                return false;
            }
        }

        public bool IsConnectedToInternet(string inputJson, out string outputJson)
        {
            try
            {
                outputJson = JsonHelper.ToJson(new InternetConnectionBusiness().IsConnectedToInternet());
                return true;
            }
            catch (System.Exception ex)
            {
                outputJson = new JObject { { "Message", ex.Message } }.ToString();
                return false;
            }
        }
    }
}
