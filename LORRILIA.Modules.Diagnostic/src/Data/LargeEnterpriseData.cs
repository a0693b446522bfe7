using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Diagnostic.Business;
using LORRILIA.Modules.Diagnostic.Entity;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;

namespace LORRILIA.Modules.Diagnostic.Data
{
    /// <summary>
    /// Large Enterprise data factory
    /// </summary>
    internal class LargeEnterpriseData : Business.Data, ILargeEnterpriseData
    {
        #region Const
        /// <summary>
        /// Base Policy Registry path
        /// </summary>
        private const string BASE_POLICIES_REG_PATH = @"SOFTWARE\Policies\Evritra\Evritra Solution Center\";

        /// <summary>
        /// executable menu itemtype
        /// </summary>
        private const string EXE = "exe";

        /// <summary>
        /// URL menu itemtype
        /// </summary>
        private const string URL = "url";

        /// <summary>
        /// Resources File Folder Name Default
        /// </summary>
        private const string ResourcesFolderNameDefault = @"resources\en_US\resources.xml";
        #endregion

        #region Fields
        /// <summary>
        /// Culture name
        /// </summary>
        private string culture = CultureInfo.CurrentUICulture.ToString().Replace('-', '_');

        /// <summary>
        /// Resources Folder Name
        /// </summary>
        private string resourcesFolderName = string.Empty;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public LargeEnterpriseData(string culture)
        {
            if (!string.IsNullOrEmpty(culture))
            {
                this.culture = culture;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Method provided to read a registry value from appropriated path with specific user sid
        /// </summary>
        /// <param name="baseReg">Registry path</param>
        /// <param name="path">base path</param>
        /// <param name="flagName">Flag Name</param>
        /// <returns>Flag Value</returns>
        private string ReadSpecialFlag(RegistryKey baseReg, string path, string flagName)
        {
            string value = null;

            using (RegistryKey reg = baseReg.OpenSubKey(path))
            {
                if (reg != null)
                {
                    object regValue = reg.GetValue(flagName);
                    if (regValue != null)
                    {
                        value = regValue.ToString().Trim();
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Method provided to read a registry value from appropriated path
        /// </summary>
        /// <param name="isPolicy">Is policy flags</param>
        /// <param name="path">base path</param>    
        /// <param name="flagName">Flag Name</param>
        /// <returns>Flag Value</returns>
        public string GetRegValue(bool isPolicy, string path, string flagName)
        {
           
            string sid = Util.GetCurrentUserSIDAsService();
            string flagsValue = null;
            if (isPolicy)
            {
                flagsValue = ReadSpecialFlag(Registry.LocalMachine, BASE_POLICIES_REG_PATH + path, flagName);
            }
            else if (!string.IsNullOrEmpty(sid))
            {
                flagsValue = ReadSpecialFlag(Registry.Users, sid + @"\" + BASE_POLICIES_REG_PATH + path, flagName);
            }

            return flagsValue;
        }

        /// <summary>
        /// Read a specific key in registry
        /// </summary>
        /// <param name="baseReg">Parent registry</param>
        /// <param name="path">Registry Path</param>
        /// <param name="flagName">Flag name</param>
        /// <returns>Flag value</returns>
        private string ReadRegValues(RegistryKey baseReg, string path, string flagName)
        {
            string flagValue = "";
            string mainPath = flagName.Split('_')[0];
            string value = flagName.Split('_')[1];
            using (RegistryKey reg = baseReg.OpenSubKey(path + @"\" + mainPath))
            {
                if (reg != null)
                {
                    object regValue = reg.GetValue(value);
                    if ( regValue != null)
                    {
                        flagValue = regValue.ToString();
                    }
                }
            }

            return flagValue;
        }

        /// <summary>
        /// Read flags from Registry
        /// </summary>
        /// <param name="flagName">Flag name</param>
        /// <param name="isPolicy">If flag is policy</param>
        /// <returns>Flag value</returns>
        public string ReadFlag(string flagName, out bool isPolicy)
        {
            isPolicy = false;
            string registryFlag = ReadRegValues(Registry.LocalMachine, BASE_POLICIES_REG_PATH, flagName);
            if (!string.IsNullOrEmpty(registryFlag))
            {
                isPolicy = true;
                return registryFlag;
            }

            string sid = Util.GetCurrentUserSIDAsService();
            if (!string.IsNullOrEmpty(sid))
            {
                registryFlag = ReadRegValues(Registry.Users, sid + @"\" + BASE_POLICIES_REG_PATH, flagName);
            }

            return registryFlag;
        }
        
        /// <summary>
        /// Gets Custom Flags
        /// </summary>
        /// <param name="hasLERegistry">if has large enterprise registry</param>
        /// <returns>Custom Flags</returns>
        public long GetCustomFlags(LargeEnterpriseInfo info, ref bool hasLERegistry)
        {
            long customFlags = 0;
            //Define flags to show
            string[] customFlagsNames = Enum.GetNames(typeof(CustomFlags));
            foreach (string customFlagName in customFlagsNames)
            {
                bool isPolicy = false;
                long current = (long)Enum.Parse(typeof(CustomFlags), customFlagName);

                bool isShowing = true;
                if (!customFlagName.Contains("_SA"))
                {
                    string flag = ReadFlag(customFlagName, out isPolicy);
                    if (!string.IsNullOrEmpty(flag))
                    {
                        isShowing = Convert.ToBoolean(Convert.ToInt32(flag));
                        hasLERegistry = true;
                    }
                }

                if (isShowing)
                {
                    customFlags = customFlags ^ current;
                }

                if (isPolicy)
                {
                    info.policies = info.policies ^ current;
                }
            }

            return customFlags;
        }

        /// <summary>
        /// Gets resource File Folder Name
        /// </summary>
        private string ResourcesFolderName
        {
            get
            {
                if (string.IsNullOrEmpty(resourcesFolderName))
                {
                    string resourcesFolderNameTemplate = @"resources\{0}\resources.xml";
                    resourcesFolderName = string.Format(resourcesFolderNameTemplate, culture);
                }
                
                return resourcesFolderName;
            }
        }

        /// <summary>
        /// Gets the custom menu information
        /// </summary>
        /// <param name="customFolderPath">Custom Additional Folder Path</param>
        /// <returns>custom menu information</returns>
        public CustomMenuInfo GetCustomMenuInfo(string customFolderPath)
        {
            CustomMenuInfo customMenu = null;
            if (Directory.Exists(customFolderPath))
            {
                customMenu = new CustomMenuInfo();
                customMenu.Tabs = new List<CustomMenuTabInfo>();

                string customXmlPath = Path.Combine(customFolderPath, "Custom.xml");
                string customResourcesXmlPath = Path.Combine(customFolderPath, ResourcesFolderName);
                if (!File.Exists(customResourcesXmlPath))
                {
                    customResourcesXmlPath = Path.Combine(customFolderPath, ResourcesFolderNameDefault);
                }

                string iconFolderPath = Path.Combine(customFolderPath, "Icon");

                try
                {
                    XmlDocument customXml = this.LoadXmlDocument(customXmlPath);
                    XmlDocument customResourcesXml = this.LoadXmlDocument(customResourcesXmlPath);

                    customMenu.LogoPath = Path.Combine(iconFolderPath, "logo.png");
                    if (!File.Exists(customMenu.LogoPath))
                    {
                        customMenu.LogoPath = "";
                    }

                    foreach (XmlElement xmlMenu in customXml["menu"].SelectNodes("*"))
                    {
                        CustomMenuTabInfo tab = new CustomMenuTabInfo();
                        tab.Id = this.GetAttributeValue(xmlMenu, "id");
                        tab.Label = this.GetTranslatedAttributeValue(xmlMenu, "label", customResourcesXml);
                        tab.IconPath = this.GetIconPath(xmlMenu, "icon", iconFolderPath);
                        tab.Description = this.GetTranslatedAttributeValue(xmlMenu, "tooltip", customResourcesXml);
                        tab.MenuItems = new List<CustomMenuItemInfo>();

                        customMenu.Tabs.Add(tab);
                        foreach (XmlElement xmlMenuItem in xmlMenu.SelectNodes("*"))
                        {
                            CustomMenuItemInfo customMenuItem = new CustomMenuItemInfo();
                            customMenuItem.Id = this.GetAttributeValue(xmlMenuItem, "id");
                            customMenuItem.Label = this.GetTranslatedAttributeValue(xmlMenuItem, "label", customResourcesXml);
                            customMenuItem.IconPath = this.GetIconPath(xmlMenuItem, "icon", iconFolderPath);
                            if (!File.Exists(customMenuItem.IconPath))
                            {
                                customMenuItem.IconPath = string.Empty;
                            }

                            customMenuItem.Type = this.GetAttributeValue(xmlMenuItem, "type");
                            customMenuItem.Command = this.GetAttributeValue(xmlMenuItem, "command");
                            customMenuItem.Parameters = this.GetAttributeValue(xmlMenuItem, "params");
                            if (IsInvalidExecutable(customMenuItem) || IsBlankURL(customMenuItem))
                            {
                                customMenuItem.HasError = true;
                            }

                            tab.MenuItems.Add(customMenuItem);
                        }
                    }
                }
                catch (FileNotFoundException)
                {
                    customMenu = null;
                }
                catch (Exception)
                {
                    customMenu.HasErrors = true;
                }
            }

            return customMenu;
        }

        /// <summary>
        /// Load a xml document from its filename
        /// </summary>
        /// <param name="filename">filename</param>
        /// <returns>xml document</returns>
        private XmlDocument LoadXmlDocument(string filename)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(filename);
            return xmlDocument;
        }

        /// <summary>
        /// Gets a xml attribute value. Returns empty string if atribute is missing.
        /// </summary>
        /// <param name="xmlElement">Xml element</param>
        /// <param name="attributeName">attribute name</param>
        /// <returns> attribute value or empty string if attribute is missing</returns>
        private string GetAttributeValue(XmlElement xmlElement, string attributeName)
        {
            string attributeValue = string.Empty;
            if (xmlElement != null && xmlElement.Attributes != null && xmlElement.Attributes[attributeName] != null)
            {
                attributeValue = xmlElement.Attributes[attributeName].Value;
            }

            return attributeValue;
        }

        /// <summary>
        /// Gets a xml attribute involving localized resource xml. Returns empty string if atribute is missing.
        /// </summary>
        /// <param name="xmlElement">Xml element</param>
        /// <param name="attributeName">attribute name</param>
        /// <param name="xmlTranslations">localized resource xml</param>
        /// <returns> attribute value or empty string if attribute is missing</returns>
        private string GetTranslatedAttributeValue(XmlElement xmlElement, string attributeName, XmlDocument xmlTranslations)
        {
            string attributeValue = string.Empty;
            string rawValue = this.GetAttributeValue(xmlElement, attributeName);
            string regex = @"\$\((\w+)\)";
            if (!string.IsNullOrEmpty(rawValue) && Regex.IsMatch(rawValue, regex))
            {
                string key = Regex.Match(rawValue, regex).Groups[1].Value;
                attributeValue = xmlTranslations["resources"][key].InnerText;
            }

            return attributeValue;
        }

        /// <summary>
        /// Gets a xml attribute value by using its resource's path. Returns empty string if atribute is missing.
        /// </summary>
        /// <param name="xmlElement">Xml element</param>
        /// <param name="attributeName">attribute name</param>
        /// <param name="iconFolderPath">resources path</param>
        /// <returns> attribute value or empty string if attribute is missing</returns>
        private string GetIconPath(XmlElement xmlElement, string attributeName, string iconFolderPath)
        {
            string iconPath = string.Empty;
            string rawValue = this.GetAttributeValue(xmlElement, attributeName);
            if (!string.IsNullOrEmpty(rawValue))
            {
                iconPath = Path.Combine(iconFolderPath, rawValue);
            }

            return iconPath;
        }

        /// <summary>
        /// Check if menu item of URL type has valid information
        /// </summary>
        /// <param name="menuItem">menu item</param>
        /// <returns>if URL has invalid attributes or could not be reached</returns>
        private bool IsBlankURL(CustomMenuItemInfo menuItem)
        {
            if (menuItem.Type == URL && string.IsNullOrEmpty(menuItem.Command) && string.IsNullOrEmpty(menuItem.Parameters))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Check if menu item of exe type has valid information
        /// </summary>
        /// <param name="menuItem">menu item</param>
        /// <returns>if exe has invalid attributes or could not be reached</returns>
        private bool IsInvalidExecutable(CustomMenuItemInfo menuItem)
        {
            bool isInvalid = false;
            try
            {
                if (menuItem.Type == EXE)
                {
                    if (string.IsNullOrEmpty(menuItem.Command) || !File.Exists(menuItem.Command))
                    {
                        isInvalid = true;
                    }
                }
            }
            catch (Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
            }

            return isInvalid;
        }

        /// <summary>
        /// Returns Application Name
        /// </summary>
        /// <returns></returns>
        public string GetApplicationName()
        {
            return RegistryUtil.GetApplicationTitleRegistry();
        }
        #endregion
    }
}
