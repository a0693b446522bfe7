/*
 * Reads and writes settings.xml under the program's ProgramData folder, and reads or writes a
 * per-user ShowTrayIcon registry value. A settings write loads the whole file, creates the key
 * element under the config root if needed, sets its text and saves the file back. The tray flag is
 * read through RegistryUtil.GetKeyInCurrentUser, defaulting to true. It is written through
 * RegistryUtil.CurrentUserFromAllUsers, creating the subkey when absent.
 */
using System.IO;
using System.Xml;
using LORRILIA.Core;
using LORRILIA.Modules.SystemInformation.DataInterface;
using Microsoft.Win32;

namespace LORRILIA.Modules.SystemInformation.Data
{
    class SettingsData : ISettingsData
    {
        private const string LORRILIA_SOFTWARE_KEY_PATH = @"SOFTWARE\Evritra\Evritra Solution Center";

        public XmlDocument GetSettingsXml()
        {
            string filePath = Path.Combine(Util.ProgramDataLORRILIAPath, "settings.xml");

            XmlDocument doc = new XmlDocument();
            if (File.Exists(filePath))
            {
                doc.Load(filePath);
                return doc;
            }

            // Null means there is no settings file; an existing but malformed file makes Load
            // throw instead.
            return null;
        }

        public void SetSettingsValue(string key, string value)
        {
            string filePath = Path.Combine(Util.ProgramDataLORRILIAPath, "settings.xml");

            XmlDocument doc = new XmlDocument();

            // Unlike GetSettingsXml, there is no existence check here, so a missing settings file
            // makes Load throw.
            doc.Load(filePath);

            // A missing element is created as a direct child of the config root so the indexer
            // below finds it. The key must be a valid XML element name, or CreateNode throws.
            if (null == doc.SelectSingleNode("config//" + key))
            {
                XmlNode newNode = doc.CreateNode(XmlNodeType.Element, key, null);
                XmlNode rNode = doc.SelectSingleNode("config");
                rNode.AppendChild(newNode);
            }

            doc["config"][key].InnerText = value;
            doc.Save(filePath);
        }

        public bool VerifyLORRILIANotifyStatus()
        {
            // Defaults to showing the icon: a missing key and a missing ShowTrayIcon value both
            // leave this true.
            bool notifyStatus = true;

            using (var lorriliaKey = RegistryUtil.GetKeyInCurrentUser(LORRILIA_SOFTWARE_KEY_PATH))
            {
                if (lorriliaKey != null)
                {
                    object keyValue = lorriliaKey.GetValue("ShowTrayIcon");
                    if(keyValue != null)
                    {
                        // The value is written as a DWORD, and Convert.ToBoolean on a boxed
                        // integer gives true for any nonzero value, e.g. 1 gives true and 0 gives
                        // false.
                        notifyStatus = System.Convert.ToBoolean(keyValue);
                    }
                }
                else
                {
                    Logger.getInstance().warn("Couldn't find key", LORRILIA_SOFTWARE_KEY_PATH, "on Current User's HKCU key");
                }
            }

            return notifyStatus;
        }

        public void SetTrayIconVisibility(bool showTrayIcon)
        {
            using (var currentUser = RegistryUtil.CurrentUserFromAllUsers)
            {
                if (currentUser != null)
                {
                    using (var lorriliaKey = currentUser.OpenSubKey(LORRILIA_SOFTWARE_KEY_PATH, true))
                    {
                        if (lorriliaKey != null)
                        {
                            // Stored as DWORD 1 or 0 so the reader's Convert.ToBoolean maps it
                            // straight back.
                            lorriliaKey.SetValue("ShowTrayIcon", System.Convert.ToInt32(showTrayIcon), RegistryValueKind.DWord);
                        }
                        else
                        {
                            // CreateSubKey also creates any missing parent keys; the
                            // null-conditional call skips the write if no key is returned.
                            using (var newKey = currentUser.CreateSubKey(LORRILIA_SOFTWARE_KEY_PATH))
                            {
                                newKey?.SetValue("ShowTrayIcon", System.Convert.ToInt32(showTrayIcon), RegistryValueKind.DWord);
                            }
                        }
                    }
                }
            }
        }
    }
}
