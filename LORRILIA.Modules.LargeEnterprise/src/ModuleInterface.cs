using LORRILIA.Core;
using LORRILIA.Core.Interfaces;
using LORRILIA.Core.Validation;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace LORRILIA.Modules.LargeEnterprise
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
                {"GetLargeEnterprise", GetLargeEnterprise},
                {"GetCustomActions", GetCustomActions}
            };
        }

        /// <summary>
        /// Gets a JSON object that has all the configuration needed for LargeEnterprise - Logo and Title
        /// </summary>
        /// <param name="jsonInput"></param>
        /// <param name="outputJson"></param>
        /// <returns>
        /// Return <c>true</c> if it was executed successfully, or <c>false</c>
        /// in case of a fatal error.
        /// </returns>
        public bool GetLargeEnterprise(string jsonInput, out string outputJson)
        {
            try
            {
                var manager = Manager.Create();

                JObject jsonReturn = new JObject();
                jsonReturn.Add("customLogo", manager.GetCustomLogo());
                jsonReturn.Add("customTitle", manager.GetCustomTitle());
                jsonReturn.Add("availableItems", manager.GetAvailableItems());

                outputJson = jsonReturn.ToString();
                return true;
            }
            catch (Exception ex)
            {
                JObject jsonReturn = new JObject();
                jsonReturn.Add("Message", ex.Message);
                outputJson = jsonReturn.ToString();
                return false;
            }
        }

        /// <summary>
        /// Return all custom actions to be added to LORRILIA's Settings page
        /// </summary>
        /// <param name="jsonInput"></param>
        /// <param name="outputJson"></param>
        /// <returns>
        /// Return <c>true</c> if it was executed successfully, or <c>false</c>
        /// in case of a fatal error.
        /// </returns>
        [PolicyValidation(Category = "CustomActions", Policy = "ShowCustomActions")]
        public bool GetCustomActions(string jsonInput, out string outputJson)
        {
            try
            {
                // PolicyValidation is not woven in: the method checks the policy as the aspect would.
                if (!PolicyValidation.Allows("CustomActions", "ShowCustomActions", out outputJson))
                {
                    return false;
                }

                var manager = Manager.Create();
                JObject jsonReturn;
                bool isSuccess = manager.GetCustomActions(out jsonReturn);
                outputJson = jsonReturn.ToString();
                return isSuccess;
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);

                JObject jsonResponse = new JObject();
                outputJson = jsonResponse.ToString();
                return false;
            }
        }
    }
}
