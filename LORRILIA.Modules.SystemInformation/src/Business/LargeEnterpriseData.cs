/*
 * Reads enterprise settings from the registry and builds a custom menu from a folder of XML files.
 * For each registry lookup, the machine-wide policies key is tried first and the current user's
 * hive under HKEY_USERS (found by SID) second. GetCustomFlags walks every name of CustomFlagsEnum
 * through ReadFlag and folds the results into a bit mask, also marking in info.policies the flags
 * that came from the machine key. GetCustomMenuInfo loads Custom.xml and a culture-specific
 * resources.xml, then turns each child of the menu element into a tab and each of that child's
 * children into a menu item. Labels written as $(key) are resolved against resources.xml, and
 * broken exe or url items are flagged.
 */
using System;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Microsoft.Win32;
using LORRILIA.Modules.SystemInformation.DataInterface;
using LORRILIA.Core;
using LORRILIA.Modules.SystemInformation.Entity;
using LORRILIA.Modules.SystemInformation.Enumeration;

namespace LORRILIA.Modules.SystemInformation.Business
{
    class LargeEnterpriseData : Data.Data, ILargeEnterpriseData
    {
        #region Constants

        private const string BASE_POLICIES_REG_PATH = @"SOFTWARE\Policies\Evritra\Evritra Solution Center\";
        private const string EXE = @"exe";
        private const string URL = @"url";
        private const string ResourcesFolderNameDefault = @"resources\en_US\resources.xml";

        #endregion

        /// <summary>
        /// Current UI culture with hyphens turned into underscores, e.g. "en-US" becomes "en_US",
        /// matching the folder naming in ResourcesFolderNameDefault; the constructor replaces it
        /// only with a non-empty argument.
        /// </summary>
        private string culture = System.Globalization.CultureInfo.CurrentUICulture.ToString().Replace('-', '_');
        /// <summary>
        /// Cache for ResourcesFolderName: filled on first read and never recomputed afterwards.
        /// </summary>
        private string resourcesFolderName = string.Empty;

        public LargeEnterpriseData(string culture)
        {
            if (!string.IsNullOrEmpty(culture))
                this.culture = culture;
        }

        /// <summary>
        /// Returns the trimmed string form of the value, or null when either the subkey or the
        /// value is absent.
        /// </summary>
        private string ReadSpecialFlag(RegistryKey baseReg, string path, string flagName)
        {
            string value = null;

            using (RegistryKey regKey = baseReg.OpenSubKey(path))
            {
                if (regKey != null)
                {
                    object objFlag = regKey.GetValue(flagName);
                    if (objFlag != null)
                        value = objFlag.ToString().Trim();
                }
            }
            return value;
        }

        /// <summary>
        /// isPolicy picks HKEY_LOCAL_MACHINE; otherwise the user's hive is read, and the result
        /// stays null when no SID is available. The SID is fetched even when it is not used.
        /// </summary>
        public string GetRegValue(bool isPolicy, string path, string flagName)
        {
            string sid = Util.GetCurrentUserSIDAsService();
            string result = null;

            if (isPolicy)
                result = ReadSpecialFlag(Registry.LocalMachine, BASE_POLICIES_REG_PATH + path, flagName);
            else if (!string.IsNullOrEmpty(sid))
                result = ReadSpecialFlag(Registry.Users, sid + @"\" + BASE_POLICIES_REG_PATH + path, flagName);
            return result;
        }

        /// <summary>
        /// flagName is split at '_': the first part names a subkey under path and the second names
        /// the value, e.g. "Menu_Show" reads value "Show" from path + "\Menu". A name without an
        /// underscore throws IndexOutOfRangeException, and text after a second underscore is
        /// ignored. A missing key or value gives "", and the value is not trimmed.
        /// </summary>
        private string ReadRegValues(RegistryKey baseReg, string path, string flagName)
        {
            string value = "";
            string[] flags = flagName.Split('_');
            string regPath = flags[0];
            string subFlag = flags[1];

            using (RegistryKey regKey = baseReg.OpenSubKey(path + @"\" + regPath))
            {
                if (regKey != null)
                {
                    object objFlag = regKey.GetValue(subFlag);
                    if (objFlag != null)
                        value = objFlag.ToString();
                }
            }
            return value;
        }

        /// <summary>
        /// A non-empty machine value wins and sets isPolicy; otherwise the user hive is tried,
        /// leaving isPolicy false and returning "" when neither has the value.
        /// </summary>
        public string ReadFlag(string flagName, out bool isPolicy)
        {
            isPolicy = false;

            string value = ReadRegValues(Registry.LocalMachine, BASE_POLICIES_REG_PATH, flagName);

            if (!string.IsNullOrEmpty(value))
            {
                isPolicy = true;
                return value;
            }

            string sid = Util.GetCurrentUserSIDAsService();

            if (!string.IsNullOrEmpty(sid))
                value = ReadRegValues(Registry.Users, sid + @"\" + BASE_POLICIES_REG_PATH, flagName);
            return value;
        }

        /// <summary>
        /// hasLERegistry is only ever set to true, so the caller's starting value survives when no
        /// flag is found in the registry.
        /// </summary>
        public long GetCustomFlags(LargeEnterpriseInfo info, ref bool hasLERegistry)
        {
            long customFlag = 0;
            string[] customFlags = Enum.GetNames(typeof(CustomFlagsEnum));

            foreach (var flag in customFlags)
            {
                bool isPolicy = false;
                // Unboxing with (Int64) succeeds only if CustomFlagsEnum's underlying type is
                // long.
                long actualflag = (Int64)Enum.Parse(typeof(CustomFlagsEnum), flag);

                // A flag counts as on unless the registry explicitly turns it off; this default
                // also covers flags with no registry value.
                bool flagValue = true;

                // Names containing "_SA" skip the registry entirely, so they are always on and
                // never marked as policy.
                if (!flag.Contains("_SA"))
                {
                    string value = ReadFlag(flag, out isPolicy);

                    if (!string.IsNullOrEmpty(value))
                    {
                        // The value is parsed as an integer and any non-zero number means on: "0"
                        // turns the flag off and "2" turns it on. Non-numeric text throws
                        // FormatException out of this method.
                        flagValue = Convert.ToBoolean(Convert.ToInt32(value));
                        hasLERegistry = true;
                    }
                }
                if (flagValue)
                    customFlag ^= actualflag;

                // XOR flips the bit, so it ends up set only if info.policies had it clear on
                // entry.
                if (isPolicy)
                    info.policies ^= actualflag;
            }
            return customFlag;
        }

        /// <summary>
        /// Path relative to the custom folder, e.g. culture "fr_FR" gives
        /// "resources\fr_FR\resources.xml".
        /// </summary>
        private string ResourcesFolderName
        {
            get
            {
                if (string.IsNullOrEmpty(resourcesFolderName))
                {
                    string fileFormat = @"resources\{0}\resources.xml";
                    resourcesFolderName = string.Format(fileFormat, culture);
                }
                return resourcesFolderName;
            }
        }

        /// <summary>
        /// Returns null when the folder does not exist or a required XML file is not found. Any
        /// other exception returns the object with the tabs read so far and HasErrors set.
        /// </summary>
        public CustomMenuInfo GetCustomMenuInfo(string customFolderPath)
        {
            CustomMenuInfo customMenuInfo = null;

            if (Directory.Exists(customFolderPath))
            {
                customMenuInfo = new CustomMenuInfo();
                customMenuInfo.Tabs = new List<CustomMenuTabInfo>();

                string configurationFilePath = Path.Combine(customFolderPath, "Custom.xml");
                string resourcesFilePath = Path.Combine(customFolderPath, ResourcesFolderName);

                // Falls back to the en_US file. The fallback itself is not checked, so if it is
                // absent too, loading throws FileNotFoundException and the result is null.
                if (!File.Exists(resourcesFilePath))
                    resourcesFilePath = Path.Combine(customFolderPath, ResourcesFolderNameDefault);

                string iconFolderPath = Path.Combine(customFolderPath, "Icon");

                try
                {
                    // Both documents load before anything else is filled in.
                    XmlDocument configurations = LoadXmlDocument(configurationFilePath);
                    XmlDocument resources = LoadXmlDocument(resourcesFilePath);
                    customMenuInfo.LogoPath = Path.Combine(iconFolderPath, "logo.png");
                    if (!File.Exists(customMenuInfo.LogoPath))
                    {
                        customMenuInfo.LogoPath = "";
                    }
                    // Requires a root element named "menu"; if it is absent, the resulting
                    // NullReferenceException lands in the generic catch. Every child element
                    // becomes a tab, whatever its name.
                    foreach (XmlElement tabNode in configurations["menu"].SelectNodes("*"))
                    {
                        CustomMenuTabInfo customMenuTabInfo = new CustomMenuTabInfo();
                        customMenuTabInfo.Id = GetAttributeValue(tabNode, "id");
                        customMenuTabInfo.Label = GetTranslatedAttributeValue(tabNode, "label", resources);
                        // Unlike item icons, a tab icon path is kept even if the file does not
                        // exist.
                        customMenuTabInfo.IconPath = GetIconPath(tabNode, "icon", iconFolderPath);
                        customMenuTabInfo.Description = GetTranslatedAttributeValue(tabNode, "tooltip", resources);
                        customMenuTabInfo.MenuItems = new List<CustomMenuItemInfo>();
                        customMenuInfo.Tabs.Add(customMenuTabInfo);

                        foreach (XmlElement menuItemNode in tabNode.SelectNodes("*"))
                        {
                            CustomMenuItemInfo customMenuItemInfo = new CustomMenuItemInfo();
                            customMenuItemInfo.Id = GetAttributeValue(menuItemNode, "id");
                            customMenuItemInfo.Label = GetTranslatedAttributeValue(menuItemNode, "label", resources);
                            customMenuItemInfo.IconPath = GetIconPath(menuItemNode, "icon", iconFolderPath);
                            //Setting default icon as blank when path is not valid.
                            if (!File.Exists(customMenuItemInfo.IconPath))
                            {
                                customMenuItemInfo.IconPath = String.Empty;
                            }
                            customMenuItemInfo.Type = GetAttributeValue(menuItemNode, "type");
                            customMenuItemInfo.Command = GetAttributeValue(menuItemNode, "command");
                            customMenuItemInfo.Parameters = GetAttributeValue(menuItemNode, "params");

                            // An item with a missing exe or an empty url is still added, only
                            // marked with HasError.
                            if (IsInvalidExecutable(customMenuItemInfo) || IsBlankURL(customMenuItemInfo))
                                customMenuItemInfo.HasError = true;

                            customMenuTabInfo.MenuItems.Add(customMenuItemInfo);
                        }
                    }
                }
                catch (FileNotFoundException)
                {
                    customMenuInfo = null;
                }
                catch (Exception)
                {
                    // customMenuInfo is non-null here because it is created before the try.
                    customMenuInfo.HasErrors = true;
                }
            }
            return customMenuInfo;
        }

        private XmlDocument LoadXmlDocument(string filename)
        {
            XmlDocument document = new XmlDocument();
            // XmlDocument.Load throws FileNotFoundException for a missing file (caught as null
            // result) and XmlException for malformed XML (caught as HasErrors).
            document.Load(filename);
            return document;
        }


        /// <summary>
        /// Returns "" when the element, its attributes or the named attribute is missing.
        /// </summary>
        private string GetAttributeValue(XmlElement xmlElement, string attributeName)
        {
            string result = string.Empty;
            if (xmlElement != null && xmlElement.Attributes != null && xmlElement.Attributes[attributeName] != null)
                result = xmlElement.Attributes[attributeName].Value;
            return result;
        }

        /// <summary>
        /// Only the first $(key) is used, e.g. label="$(Tools)" yields the InnerText of
        /// &lt;Tools&gt; under the &lt;resources&gt; root. Plain text without $(...) yields ""
        /// rather than the literal. An unknown key throws NullReferenceException, which
        /// GetCustomMenuInfo turns into HasErrors.
        /// </summary>
        private string GetTranslatedAttributeValue(XmlElement xmlElement, string attributeName, XmlDocument xmlTranslations)
        {
            string translatedAttributeValue = string.Empty;
            string attributeValue = GetAttributeValue(xmlElement, attributeName);
            string globalizedStringPattern = @"\$\((\w+)\)";

            if (!string.IsNullOrEmpty(attributeValue) && Regex.IsMatch(attributeValue, globalizedStringPattern))
            {
                string stringKey = Regex.Match(attributeValue, globalizedStringPattern).Groups[1].Value;
                translatedAttributeValue = xmlTranslations["resources"][stringKey].InnerText;
            }
            return translatedAttributeValue;
        }

        /// <summary>
        /// Returns "" when the attribute is missing. Path.Combine returns the attribute itself if
        /// it is an absolute path.
        /// </summary>
        private string GetIconPath(XmlElement xmlElement, string attributeName, string iconFolderPath)
        {
            string iconPath = string.Empty;
            string iconFileName = GetAttributeValue(xmlElement, attributeName);

            if (!string.IsNullOrEmpty(iconFileName))
                iconPath = Path.Combine(iconFolderPath, iconFileName);
            return iconPath;
        }

        /// <summary>
        /// True only for type "url" (case-sensitive) when command and params are both empty.
        /// </summary>
        private bool IsBlankURL(CustomMenuItemInfo menuItem)
        {
            if (menuItem.Type == URL && string.IsNullOrEmpty(menuItem.Command) && string.IsNullOrEmpty(menuItem.Parameters))
                return true;
            return false;
        }

        /// <summary>
        /// True for type "exe" whose command is empty or not an existing file. Any exception goes
        /// to ErrorHandler and leaves the result false.
        /// </summary>
        private bool IsInvalidExecutable(CustomMenuItemInfo menuItem)
        {
            bool isInvalidExecutable = false;
            try
            {
                if (menuItem.Type == EXE)
                {
                    if (string.IsNullOrEmpty(menuItem.Command) || !File.Exists(menuItem.Command))
                        isInvalidExecutable = true;
                }
            }
            catch (Exception exeption)
            {
                ErrorHandler.getInstance().Handle(exeption);
            }
            return isInvalidExecutable;
        }

        public string GetApplicationName()
        {
            return RegistryUtil.GetApplicationTitleRegistry(); 
        }
    }
}
