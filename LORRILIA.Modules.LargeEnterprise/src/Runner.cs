/*
 * Builds the JSON that describes enterprise customization: available items from
 * LargeEnterpriseHelper, logos and title read through RegistryHelper, and custom actions parsed
 * from an XML file whose path LargeEnterpriseHelper supplies. The public methods are virtual and
 * independent of each other. Custom actions are read only when the available items mark
 * CustomActions.ShowCustomActions as true, and GetLargeEnterpriseActions turns any error rethrown
 * by GetActionsFromFile into an empty object and false.
 */
using LORRILIA.Core;
using LORRILIA.Core.Image;
using LORRILIA.Core.LargeEnterprise;
using LORRILIA.Modules.LargeEnterprise.Models;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Linq;

namespace LORRILIA.Modules.LargeEnterprise
{
    public class Runner
    {
        #region Fields

        /// <summary>
        /// Maximum number of characters kept from the registry title; longer titles are cut, not
        /// rejected.
        /// </summary>
        public static readonly int TITLE_LENGTH_LIMIT = 22;
        /// <summary>
        /// Static readonly, so the per-user path is resolved once, when the type is first used.
        /// </summary>
        private static readonly string CustomFolderPath = Path.Combine(LORRILIA.Core.PathHelper.GetCurrentUserAppDataLorriliaPath(), @"Local Store\custom");
        private static readonly string UserDefinedActionsPath = Path.Combine(CustomFolderPath, "custom.xml");

        #endregion Fields

        #region Public Methods

        public virtual JObject GetAvailableItems()
        {
            return LargeEnterpriseHelper.GetAvailableItems();
        }

        /// <summary>
        /// Each logo value is added under its own key only when ImageValidator accepts it, so the
        /// result can hold any subset of Normal, HighContrastWhite and HighContrastBlack, or be
        /// empty.
        /// </summary>
        public virtual JObject GetCustomLogo()
        {
            string logoNormal = RegistryHelper.GetApplicationLogoNormal();
            string logoHighContrastWhite = RegistryHelper.GetApplicationLogoHighContrastWhite();
            string logoHighContrastBlack = RegistryHelper.GetApplicationLogoHighContrastBlack();

            JObject jsonLogo = new JObject();

            if (ImageValidator.IsValidImage(logoNormal))
            {
                jsonLogo.Add("Normal", logoNormal);
            }

            if (ImageValidator.IsValidImage(logoHighContrastWhite))
            {
                jsonLogo.Add("HighContrastWhite", logoHighContrastWhite);
            }

            if (ImageValidator.IsValidImage(logoHighContrastBlack))
            {
                jsonLogo.Add("HighContrastBlack", logoHighContrastBlack);
            }

            return jsonLogo;
        }

        public virtual JObject GetCustomTitle()
        {
            string title = RegistryHelper.GetApplicationTitle();
            // Only space characters are removed from both ends; tabs or other whitespace stay and
            // count toward the limit.
            title = title.Trim(new char[] { ' ' });
            JObject jsonTitle = new JObject();

            if (false == String.IsNullOrEmpty(title))
            {
                // Math.Min keeps Substring in range for short titles; for example the 27-character
                // title Departmental Operations Hub becomes Departmental Operation, its first 22
                // characters.
                jsonTitle.Add("title", title.Substring(0, Math.Min(TITLE_LENGTH_LIMIT, title.Length)));
            }

            return jsonTitle;
        }

        public virtual bool GetCustomActions(out JObject jsonReturn)
        {
            // default return value
            bool success = true;

            var availableItems = LargeEnterpriseHelper.GetAvailableItems();
            jsonReturn = new JObject();

            // The nullable cast makes a null value count as off; only an explicit true adds the
            // leActions key.
            if ((bool?)availableItems["CustomActions"]["ShowCustomActions"] == true)
            {
                JObject leActions;
                // success starts true, so the result turns false only when reading the actions
                // file fails; with the flag off the method returns true and an empty object.
                success &= GetLargeEnterpriseActions(out leActions);
                jsonReturn.Add(new JProperty("leActions", leActions));
            }

            return success;
        }

        #endregion Public Methods

        #region Auxiliary Methods

        private bool GetLargeEnterpriseActions(out JObject jsonReturn)
        {
            string customActionsPath = LargeEnterpriseHelper.GetCustomActionsFilePath();
            try
            {
                jsonReturn = GetActionsFromFile(customActionsPath);
                return true;
            }
            catch
            {
                // Any exception rethrown by GetActionsFromFile ends here, giving an empty object
                // and false.
                jsonReturn = new JObject();
                return false;
            }
        }

        private JObject GetActionsFromFile(string customPath)
        {
            // Sample XML input:
            // <actions>
            //     <action
            //         id="2A77A34D-58DF-4FD5-84A1-F42B8A2D3356"
            //         label="Digitar"
            //         icon="icon_keyboard.png"
            //         aumid="00000009-0000-0000-C000-000000000046!TextInputHost"/>
            //     <action
            //         id="B1B0DF35-7EC7-472F-BA4C-CB563F5E3EA3"
            //         label="Bloco de Notas"
            //         icon="icon_notepad.png"
            //         file="compmgt.msc"
            //         args="notepad"/>
            // </actions>

            // JSON output expected:
            // {
            //     "2A77A34D-58DF-4FD5-84A1-F42B8A2D3356": {
            //         "label": "Digitar",
            //         "icon": "icon_keyboard.png",
            //         "aumid": "00000009-0000-0000-C000-000000000046!TextInputHost"
            //     },
            //     "B1B0DF35-7EC7-472F-BA4C-CB563F5E3EA3": {
            //         "label": "Bloco de Notas",
            //         "icon": "icon_notepad.png",
            //         "file": "compmgt.msc",
            //         "args": "notepad"
            //     }
            // }
            var result = new JObject();

            if (string.IsNullOrEmpty(customPath))
            {
                // file path not informed, so return empty collection
                return result;
            }

            try
            {
                var xDoc = new XmlDocument();
                // Load takes a path or URI, which is why a WebException can arise as well as
                // missing directory or file errors.
                xDoc.Load(customPath);

                var xActions = xDoc.SelectNodes("actions/action");
                foreach (XmlNode xAction in xActions)
                {
                    // An action without an id attribute makes this lookup null and throws; that
                    // error reaches the general catch, is handled and rethrown.
                    string actionId = xAction.Attributes["id"].Value;
                    // Assigning by id means a later action with the same id replaces the earlier
                    // one.
                    result[actionId] = new JObject();

                    // iterate all attributes and create a new dictionary (attribute name, value)
                    foreach (XmlAttribute attr in xAction.Attributes)
                    {
                        if (attr.Name == "id")
                            continue; // skip id attribute

                        // Every other attribute is copied as a string property, so aumid, file,
                        // args or any other attribute pass through unchanged.
                        result[actionId][attr.Name] = attr.Value;
                    }
                }
            }
            catch (WebException)
            {
                // These missing or unreachable sources are only logged; the method then returns
                // the result built so far, and callers see success.
                Logger.GetInstance().Warn("Error trying to load custom.xml file from the web:", customPath);
            }
            catch (DirectoryNotFoundException)
            {
                Logger.GetInstance().Warn("Error trying to load custom.xml file from path:", customPath, "Directory not found!");
            }
            catch (FileNotFoundException)
            {
                Logger.GetInstance().Warn("Error trying to load custom.xml file from path:", customPath, "File not found!");
            }
            catch (Exception ex)
            {
                // Other errors are reported and rethrown so GetLargeEnterpriseActions can return
                // false.
                ErrorHandler.getInstance().Handle(ex);
                throw;
            }

            return result;
        }

        private void CreateDirectoryStructure(bool forceCreate = false)
        {
            if (!Directory.Exists(CustomFolderPath))
            {
                Directory.CreateDirectory(CustomFolderPath);
            }

            // forceCreate true rewrites the file with an empty actions root even when it exists,
            // discarding its actions.
            if (!File.Exists(UserDefinedActionsPath) || forceCreate)
            {
                // creates user-defined custom actions file if it does not exist
                XDocument xDoc = new XDocument(new XElement("actions"));
                xDoc.Save(UserDefinedActionsPath);
            }
        }

        #endregion Auxiliary Methods
    }
}
