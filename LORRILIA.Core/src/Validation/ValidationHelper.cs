using LORRILIA.Core.LargeEnterprise;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace LORRILIA.Core.Validation
{
    public class ValidationHelper
    {
        /// <summary>
        /// Loaded once, on first use of the class; later changes to the configuration are not seen.
        /// </summary>
        private static JObject _availableItems = LargeEnterpriseHelper.GetAvailableItems();

        /// <summary>
        /// A policy that is missing, or set to anything but true or false, counts as Undefined.
        /// Access is granted only when that derived state is in allowedStates, so an empty array
        /// always denies.
        /// </summary>
        public static bool UserHasAccess(string category, string policy, PolicyState[] allowedStates)
        {
            // Determine if Category and Policy exists on configuration file
            if (_availableItems[category] == null || _availableItems[category][policy] == null || _availableItems[category][policy].Type != JTokenType.Boolean)
            {
                // Determine if item isn't managed
                return allowedStates.Any(state => state == PolicyState.Undefined);
            }
            else
            {
                // Get Policy value
                JToken item = _availableItems[category][policy];
                if (item.Value<bool>())
                {
                    // Determine if item is active
                    return allowedStates.Any(state => state == PolicyState.Enabled);
                }
                else
                {
                    // Determine if item is active and only visible for other users
                    return allowedStates.Any(state => state == PolicyState.Disabled);
                }
            }
        }

        public static bool? GetPolicyValue(string category, string policy)
        {
            // Determine if Category and Policy exists on configuration file
            if (_availableItems[category] == null || _availableItems[category][policy] == null || _availableItems[category][policy].Type != JTokenType.Boolean)
            {
                // Null means missing or not boolean, the same test as UserHasAccess.
                return null;
            }
            else
            {
                return _availableItems[category][policy].Value<bool>();
            }
        }
    }
}
