/*
 * Reads the application settings into a SettingsInfo by reflecting over its public properties and
 * looking each name up as a child of the config element in the settings XML, and writes single
 * values back. The loop skips lorriliaNotifyVisible, which is filled from a separate status check.
 * SetSettingsValue writes through settingsData and then calls ResetCache, and GetMyLock supplies a
 * static lock shared by all instances.
 */
using LORRILIA.Modules.Checkup.DataInterface;
using LORRILIA.Modules.Checkup.Entity;
using System;
using System.Xml;
using System.Reflection;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Checkup.Aspect;
using LORRILIA.Modules.Checkup.Entity.Attribute;

namespace LORRILIA.Modules.Checkup.Business
{
    /// <summary>
    /// Gathers and sets the Settings from the database
    /// </summary>
    [CanExecute]
    [LogAspect]
    internal class SettingsMonitorBusiness : MonitorBusiness<SettingsInfo>
    {
        /// <summary>
        /// Static, so every instance returns the same lock from GetMyLock.
        /// </summary>
        static Object settingsLock = new object();
        private ISettingsData settingsData;

        #region Public Methods

        public SettingsMonitorBusiness(IDataFactory dataFactory) : base(dataFactory)
        {
            settingsData = dataFactory.GetSettingsData();
        }

        /// <summary>
        /// Changes the value of a key in the database
        /// </summary>
        public void SetSettingsValue(string key, string value)
        {            
            settingsData.SetSettingsValue(key, value);
            // Called after the write, so no reset happens if SetSettingsValue throws.
            ResetCache();
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Gets the settingsLock
        /// </summary>
        protected override object GetMyLock()
        {
            return settingsLock;
        }

        /// <summary>
        /// Gets the settings from the database and sets them into a SettingsInfos object
        /// </summary>
        protected override SettingsInfo GetInfo()
        {
            SettingsInfo result = new SettingsInfo();
            // The notify flag comes from its own status check rather than from the XML.
            result.lorriliaNotifyVisible = ErrorHandler.getInstance().TryExecute(() =>
            {
                return settingsData.VerifyLORRILIANotifyStatus();
            }, true);

            XmlDocument xml = settingsData.GetSettingsXml();

            PropertyInfo[] propertys = typeof(SettingsInfo).GetProperties();
            string t;
            foreach (PropertyInfo pi in propertys)
            {
                if (!StringHelper.Equals(pi.Name, "lorriliaNotifyVisible"))
                {
                    try
                    {
                        // Bool properties are stored as numbers: "1" gives true, while "0" or a
                        // missing key gives false because Convert.ToInt32 of null is 0.
                        // Non-numeric text such as "true" throws into the catch below.
                        if(pi.PropertyType.Equals(typeof(bool)))
                        {
                            t = GetSettingsValue(xml, pi.Name);
                            if(Convert.ToInt32(t).Equals(1))
                            {
                                pi.SetValue(result, true, null);
                            }
                            else { pi.SetValue(result, false, null); }
                        }
                        else if (pi.PropertyType.Equals(typeof(int)))
                        {
                            // int.Parse throws on a missing key or on non-numeric text, which
                            // lands in the catch.
                            pi.SetValue(result, int.Parse(GetSettingsValue(xml, pi.Name)), null);
                        }
                        else
                        {
                            // Every other property receives the raw string, or null when the key
                            // is absent.
                            pi.SetValue(result, GetSettingsValue(xml, pi.Name), null);
                        }
                    }
                    catch (Exception e)
                    {
                        Logger.getInstance().error("Error accessing property ", pi.Name, e);
                        pi.SetValue(result, null, null);
                    }
                }
            }

            return result;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Gets the value from an XML
        /// </summary>
        private string GetSettingsValue(XmlDocument xml, string key)
        {
            // Looks only at direct children: the first element named config under the document,
            // then its first child named key. A document without config makes xml["config"] null
            // and throws, and GetInfo's catch handles that per property.
            XmlElement element = xml["config"][key];
            if (element != null)
            {
                return xml["config"][key].InnerText;
            }
            else
                return null;
        }
        #endregion
    }
}
