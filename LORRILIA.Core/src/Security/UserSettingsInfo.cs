/*
 * Holds per-user display and session settings and turns them into one JSON object whose six keys
 * match the property names. ToJsonString builds a new JObject on each call, so the text reflects
 * the current property values.
 */
using Newtonsoft.Json.Linq;

namespace LORRILIA.Core.Security
{
    public class UserSettingsInfo
    {
        public float DPI { get; set; }

        public bool HighContrast { get; set; }

        public string Location { get; set; }

        public bool IsAdministrator { get; set; }

        public uint UserSession { get; set; }

        public bool IsActiveSession { get; set; }

        public string ToJsonString()
        {
            var jsonResult = new JObject
            {
                { "DPI", DPI },
                { "HighContrast", HighContrast },
                { "Location", Location },
                { "IsAdministrator", IsAdministrator },
                { "UserSession", UserSession },
                { "IsActiveSession", IsActiveSession }
            };
            return jsonResult.ToString();
        }
    }
}
