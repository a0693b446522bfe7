/*
 * Loads application settings from an XML document into a SettingsInfo by reflection and writes
 * single values back. GetInfo fills each public property from the matching child element of the
 * config root. The exception is lorriliaNotifyVisible, which comes from a separate status check.
 * SetSettingsValue writes through the settings data source and then calls the inherited
 * ResetCache.
 */
using System;
using LORRILIA.Modules.Support.DataInterface;
using System.Xml;
using System.Reflection;
using LORRILIA.Core.Helper;
using LORRILIA.Core;
using LORRILIA.Modules.Support.Entity;

namespace LORRILIA.Modules.Support.Business {
    class SettingsMonitorBusiness : MonitorBusiness<SettingsInfo> {
        private ISettingsData settingsData;
        /// <summary>
        /// Static, so all instances share one lock object.
        /// </summary>
        private static object settingsLock = new object();

        public SettingsMonitorBusiness(IDataFactory dataFactory)
            : base(dataFactory) {
            this.settingsData = dataFactory.GetSettingsData();
        }

        protected override object GetMyLock() {
            return settingsLock;
        }

        protected override SettingsInfo GetInfo() {
            SettingsInfo output = new SettingsInfo();
            output.lorriliaNotifyVisible = ErrorHandler.getInstance().TryExecute(delegate() {
                    return this.settingsData.VerifyLORRILIANotifyStatus();
                }, 
                true);
            XmlDocument xDoc = settingsData.GetSettingsXml();

            PropertyInfo[] props = typeof(SettingsInfo).GetProperties();
            string value;

            foreach (PropertyInfo pi in props) {
                if (!StringHelper.Equals(pi.Name, "lorriliaNotifyVisible")) {
                    try {
                        // Booleans use 1 for true. Any other integer, or a missing element (a null
                        // string converts to 0), gives false, while non-numeric text such as
                        // "true" throws.
                        if (pi.PropertyType.Equals(typeof(Boolean))) {
                            value = GetSettingsValue(xDoc, pi.Name);
                            if (Convert.ToInt32(value).Equals(1)) {
                                pi.SetValue(output, true, null);
                            }
                            else {
                                pi.SetValue(output, false, null);
                            }
                        }
                        else if (pi.PropertyType.Equals(typeof(int))) {
                            // A missing element makes int.Parse throw, which the catch below
                            // handles.
                            pi.SetValue(output, int.Parse(GetSettingsValue(xDoc, pi.Name)), null);
                        }
                        else {
                            pi.SetValue(output, GetSettingsValue(xDoc, pi.Name), null);
                        }
                    } catch (Exception ex) {
                        // A failure is logged and the property set to null, which reflection turns
                        // into the default value (false or 0) for value-type properties; the
                        // remaining properties still load.
                        Logger.getInstance().error("Error accessing property ", pi.Name, ex);
                        pi.SetValue(output, null, null);
                    }
                }
            }

            return output;
        }

        private string GetSettingsValue(XmlDocument xml, string key) {
            // The indexer returns the first child element with that name, or null. A document
            // without a config root throws here, and GetInfo catches that for each property.
            XmlElement resultNode = xml["config"][key];
            if (resultNode != null) {
                return xml["config"][key].InnerText;
            }

            return null;
        }

        public void SetSettingsValue(string key, string value) {
            this.settingsData.SetSettingsValue(key, value);
            ResetCache();
        }
    }
}
