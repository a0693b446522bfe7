/*
 * Thin entry points for enterprise configuration: the feature map built by Hierarchy, and a check
 * for a custom actions XML file in the application folder.
 */
using LORRILIA.Core.Windows.Registry;
using LORRILIA.Core.Helper;
using LORRILIA.Core.Helper.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System.IO;
using System.Xml;

namespace LORRILIA.Core.LargeEnterprise
{
    public class LargeEnterpriseHelper
    {
        private static string CUSTOM_ACTIONS_FILE_NAME = "CUSTOM.xml";

        /// <summary>
        /// Each call rebuilds the hierarchy and resolves every value again.
        /// </summary>
        public static JObject GetAvailableItems()
        {
            return Hierarchy.GetConfigurations();
        }

        public static string GetCustomActionsFilePath()
        {
            string customActionsFilePath = Path.Combine(PathHelper.GetLorriliaPath(), CUSTOM_ACTIONS_FILE_NAME);

            return customActionsFilePath;
        }

        /// <summary>
        /// Returns true only when the file loads as XML and its root element is named actions with
        /// at least one child node. A missing file, an unreadable file or a parse error is caught
        /// and gives false.
        /// </summary>
        public static bool CustomContentAvailable()
        {
            string customActionsFilePath = GetCustomActionsFilePath();

            if (string.IsNullOrEmpty(customActionsFilePath))
                return false;

            bool customExist;
            try
            {
                XmlDocument customXml = new XmlDocument();
                customXml.Load(customActionsFilePath);
                customExist = (customXml["actions"] != null) && customXml["actions"].HasChildNodes;
            }
            catch
            {

                customExist =  false;
            }

            return customExist;
        }

    }
}
