/*
 * Keeps the module's settings in two places: an XML file named settings.xml under
 * Util.ProgramDataLORRILIAPath, and a ShowTrayIcon value in the current user's registry.
 * GetSettingsXml and SetSettingsValue each load the file again on every call, so nothing is
 * cached, and each write saves the whole document back. The tray-icon flag is read through
 * RegistryUtil.GetKeyInCurrentUser and written through RegistryUtil.CurrentUserFromAllUsers. The
 * write creates the subkey when it is missing.
 */
using LORRILIA.Modules.Checkup.DataInterface;
using LORRILIA.Core;
using System;
using System.IO;
using System.Xml;
using Microsoft.Win32;

namespace LORRILIA.Modules.Checkup.Data
{
    class SettingsData : ISettingsData
    {
        #region Fields
        /// <summary>
        /// Subkey path, relative to the user hive, that both the read and the write of ShowTrayIcon
        /// use.
        /// </summary>
        private const string LORRILIA_SOFTWARE_KEY_PATH = @"SOFTWARE\Evritra\Evritra Solution Center";
        #endregion

        #region Methods
        public XmlDocument GetSettingsXml()
        {
            string lSettingsFilePath = Path.Combine(Util.ProgramDataLORRILIAPath, "settings.xml");
            XmlDocument configXml = new XmlDocument();
            // With a null resolver, references to external DTDs or entities are not fetched while
            // the file loads.
            configXml.XmlResolver = null;
            if (File.Exists(lSettingsFilePath))
            {
                configXml.Load(lSettingsFilePath);
                return configXml;
            }
            // A missing file gives null rather than an empty document, so callers must check for
            // null.
            return null;
        }

        public void SetSettingsValue(string key, string value)
        {
            string lSettingsFilePath = Path.Combine(Util.ProgramDataLORRILIAPath, "settings.xml");
            XmlDocument configXml = new XmlDocument();
            configXml.XmlResolver = null;
            // There is no existence check here, so a missing or malformed file surfaces as an
            // exception from Load.
            configXml.Load(lSettingsFilePath);
            // The XPath looks for key anywhere below config. When nothing is found, a direct child
            // element named key is appended so the indexer below can find it.
            if (configXml.SelectSingleNode("config//" + key) == null)
            {
                XmlNode docNode = configXml.CreateNode(XmlNodeType.Element, key, null);
                XmlNode alarmNode = configXml.SelectSingleNode("config");
                alarmNode.AppendChild(docNode);
            }
            configXml["config"][key].InnerText = value;
            configXml.Save(lSettingsFilePath);
        }

        public bool VerifyLORRILIANotifyStatus()
        {
            // Defaults to visible when the key or the value is absent.
            bool showTrayIcon = true;

            using (RegistryKey wKey = RegistryUtil.GetKeyInCurrentUser(LORRILIA_SOFTWARE_KEY_PATH))
            {
                if (wKey != null)
                {
                    Object lShowTrayIcon = wKey.GetValue("ShowTrayIcon");
                    if (lShowTrayIcon != null)
                    {
                        // A DWORD comes back as an int, so 0 converts to false and any other
                        // number to true.
                        showTrayIcon = Convert.ToBoolean(lShowTrayIcon);
                    }
                }
                else
                {
                    // A missing key is only logged, and the result stays true.
                    LORRILIA.Core.Logger.getInstance().warn("Couldn't find key",LORRILIA_SOFTWARE_KEY_PATH,"on Current User's HKCU key");
                }
            }
            return showTrayIcon;
        }

        public void SetTrayIconVisibility(bool showTrayIcon)
        {
            using (RegistryKey wKey = RegistryUtil.CurrentUserFromAllUsers)
            {
                if (wKey != null)
                {
                    using (RegistryKey wSubKey = wKey.OpenSubKey(LORRILIA_SOFTWARE_KEY_PATH, true))
                    {
                        if (wSubKey != null)
                        {
                            // The flag is stored as DWORD 1 or 0, which VerifyLORRILIANotifyStatus
                            // converts back to a bool.
                            wSubKey.SetValue("ShowTrayIcon", Convert.ToInt32(showTrayIcon), RegistryValueKind.DWord);
                        }
                        else
                        {
                            // CreateSubKey also creates any missing intermediate keys and returns
                            // the new key opened for writing.
                            using (RegistryKey lKey = wKey.CreateSubKey(LORRILIA_SOFTWARE_KEY_PATH))
                            {
                                if (lKey != null)
                                {
                                    lKey.SetValue("ShowTrayIcon", Convert.ToInt32(showTrayIcon), RegistryValueKind.DWord);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
