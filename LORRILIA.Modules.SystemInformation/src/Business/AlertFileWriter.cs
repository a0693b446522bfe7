/*
 * Stores alerts as XML in alerts.xml under Util.ProgramDataLORRILIAPath and reads them back.
 * Writing turns each Alert's whitelisted public properties into child elements whose names start
 * lowercase, with bools stored as 1 or 0. Reading maps those elements back onto new Alert objects.
 * CreateAlertFile, GetAlertList, RemoveAlert and GetAlert each replace the shared static
 * xmlDocument with a new document before using it. CreateAlert builds its nodes through that
 * field, so it depends on a document having been assigned first.
 */
using System;
using LORRILIA.Core;
using LORRILIA.Core.Alerts;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Reflection;

namespace LORRILIA.Modules.SystemInformation.Business
{
    static internal class AlertFileWriter
    {
        private static string LORRILIA_ALERT_FILE = "alerts.xml";
        private static string ROOT_NODE = "lstAlerts";
        private static string CHILD_NODE = "alert";
        /// <summary>
        /// Shared by all methods. CreateAlert creates its nodes from whatever document is assigned
        /// here, so nodes made during one call belong to that call's document.
        /// </summary>
        private static XmlDocument xmlDocument;
        /// <summary>
        /// Holds the lstAlerts root element while CreateAlertFile fills it. No other method uses
        /// it.
        /// </summary>
        private static XmlElement itemElement;

        /// <summary>
        /// Null entries are skipped, so the result has one alert element per non-null Alert, in
        /// list order.
        /// </summary>
        private static List<XmlNode> ConvertToNodes(List<Alert> lstAlerts)
        {
            List<XmlNode> xmlNodes = new List<XmlNode>();
            foreach (Alert alert in lstAlerts)
            {
                if (alert != null)
                {
                    xmlNodes.Add(CreateAlert(alert));
                }
            }
            return xmlNodes;
        }

        public static void CreateAlertFile(List<Alert> lstAlerts)
        {
            // Assigned before ConvertToNodes because CreateAlert creates its nodes from this
            // field. If the previous document were still here, the nodes would belong to it, and
            // appending them to the new root element would throw.
            xmlDocument = new XmlDocument();

            List<XmlNode> xmlNodes = ConvertToNodes(lstAlerts);

            XmlDeclaration xmldecl;
            xmldecl = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", String.Empty);

            //For Root node
            XmlElement root = xmlDocument.DocumentElement;
            // A new document has no DocumentElement, so root is null and InsertBefore adds the
            // declaration as the first child, ahead of the lstAlerts element appended below.
            xmlDocument.InsertBefore(xmldecl, root);

            itemElement = xmlDocument.CreateElement(ROOT_NODE);

            foreach (XmlNode node in xmlNodes)
            {
                itemElement.AppendChild(node);
            }

            // The element already belongs to xmlDocument, so importing makes a deep copy in the
            // same document. That copy is what gets stored back in itemElement and appended.
            itemElement = (XmlElement)xmlDocument.ImportNode(itemElement, true);
            xmlDocument.AppendChild(itemElement);

            // The folder is created when missing so that Save can write into it. Save then
            // replaces any existing alerts.xml with the full list passed in.
            DirectoryInfo di = new DirectoryInfo(Util.ProgramDataLORRILIAPath);

            if (!di.Exists)
            {
                di.Create();
            }

            String LORRILIA_ALERT_FILE_PATH = Path.Combine(Util.ProgramDataLORRILIAPath, LORRILIA_ALERT_FILE);
            xmlDocument.Save(LORRILIA_ALERT_FILE_PATH);
        }

        /// <summary>
        /// Builds one alert element from the public properties of Alert that pass
        /// IsValidAlertProperty, in the order reflection returns them. Null values become empty
        /// text, and bool values become 1 or 0.
        /// </summary>
        public static XmlNode CreateAlert(Alert alert)
        {
            XmlNode xmlNode = xmlDocument.CreateNode(XmlNodeType.Element, CHILD_NODE, "");

            PropertyInfo[] propertyInfos = typeof(Alert).GetProperties();
            string value = string.Empty;

            foreach (var propertyInfo in propertyInfos)
            {
                if (IsValidAlertProperty(propertyInfo.Name))
                {
                    if (propertyInfo.GetValue(alert, null) != null)
                    {
                        if (propertyInfo.PropertyType == typeof(bool))
                        {
                            value = propertyInfo.GetValue(alert, null).ToString() == "True" ? "1" : "0";
                        }
                        else
                        {
                            value = propertyInfo.GetValue(alert, null).ToString();
                        }
                    }
                    else
                    {
                        value = "";
                    }

                    // Lowercases only the first character of the property name, so TargetPipe
                    // becomes targetPipe and ImgToken becomes imgToken. These match the element
                    // names the readers look up.
                    string propName = propertyInfo.Name.Substring(0, 1).ToLower() + propertyInfo.Name.Substring(1, propertyInfo.Name.Length - 1);

                    XmlNode node = xmlDocument.CreateNode(XmlNodeType.Element, propName, "");
                    node.InnerText = value;
                    xmlNode.AppendChild(node);
                }
            }
            return xmlNode;
        }

        /// <summary>
        /// Case-sensitive whitelist of the 13 Alert properties that are written. The list is
        /// rebuilt on every call.
        /// </summary>
        public static bool IsValidAlertProperty(string name)
        {
            List<string> properties = new List<string>()
            {
                "Id",
                "Type",
                "Title",
                "Description",
                "Menu",
                "Category",
                "Module",
                "TargetPipe",
                "ImgToken",
                "RemindMeDate",
                "RemindMeType",
                "Visible",
                "Ignored"
            };

            return properties.Contains(name);
        }

        /// <summary>
        /// Returns an empty list when alerts.xml does not exist. Any exception while loading or
        /// reading, such as a missing element or non-numeric remindMeType text, goes to
        /// ErrorHandler, and the alerts read before it are still returned.
        /// </summary>
        public static List<Alert> GetAlertList()
        {
            xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;

            List<Alert> alertList = new List<Alert>();
            if (File.Exists(Path.Combine(Util.ProgramDataLORRILIAPath, LORRILIA_ALERT_FILE)))
            {
                try
                {
                    xmlDocument.Load(Path.Combine(Util.ProgramDataLORRILIAPath, LORRILIA_ALERT_FILE));

                    // The indexer returns the first lstAlerts child element of the document. If
                    // there is none, it returns null and the loop throws, which the catch handles.
                    foreach (XmlNode node in xmlDocument[ROOT_NODE])
                    {
                        if (!node.Equals(null))
                        {
                            Alert alert = new Alert();
                            alert.Category = node["category"].InnerText;       
                            alert.Description = node["description"].InnerText;
                            alert.Id = node["id"].InnerText;
                            if (node["ignored"].InnerText != "")
                            {
                                // CreateAlert stores this as 1 or 0. Convert.ToBoolean of the
                                // parsed int gives true for any non-zero value, and empty text
                                // leaves the Alert's default.
                                alert.Ignored = Convert.ToBoolean(Convert.ToInt32(node["ignored"].InnerText));
                            }
                            alert.Menu = node["menu"].InnerText;
                            if (!node["module"].Equals(null) && node["module"].InnerText != "")
                            {
                                alert.Module = node["module"].InnerText;
                            }
                            alert.ImgToken = node["imgToken"].InnerText;
                            alert.RemindMeType = Convert.ToInt32(node["remindMeType"].InnerText);
                            if (node["remindMeDate"].InnerText != "")
                            {
                                alert.RemindMeDate = node["remindMeDate"].InnerText;
                            }
                            // Only targetPipe is checked for absence, so a file without that
                            // element still loads. The other elements are read directly and must
                            // exist.
                            if (node["targetPipe"] != null && node["targetPipe"].InnerText != "")
                            {
                                alert.TargetPipe = node["targetPipe"].InnerText;
                            }
                            alert.Title = node["title"].InnerText;
                            alert.Type = node["type"].InnerText;
                            if (node["visible"].InnerText != "")
                            {
                                alert.Visible = Convert.ToBoolean(Convert.ToInt32(node["visible"].InnerText));
                            }

                            alertList.Add(alert);
                        }
                    }
                }
                catch (Exception ex)
                {
                    ErrorHandler.getInstance().Handle(ex);
                }
            }
            return alertList;
        }

        /// <summary>
        /// Removes only the first alert whose id text equals the argument, and saves only when one
        /// was found. Load errors, including a missing file, are not caught here and reach the
        /// caller.
        /// </summary>
        public static void RemoveAlert(string alertCategoryType)
        {
            xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(Path.Combine(Util.ProgramDataLORRILIAPath, LORRILIA_ALERT_FILE));

            XmlNode alertNode = null;

            foreach (XmlNode node in xmlDocument[ROOT_NODE])
            {
                if (node["id"].InnerText == alertCategoryType)
                {
                    alertNode = node;
                    break;
                }
            }

            if (alertNode != null)
            {
                xmlDocument[ROOT_NODE].RemoveChild(alertNode);
                xmlDocument.Save(Path.Combine(Util.ProgramDataLORRILIAPath, LORRILIA_ALERT_FILE));
            }
        }

        /// <summary>
        /// Returns the first alert whose id matches, or a new default Alert when none does. Load
        /// errors reach the caller.
        /// </summary>
        public static Alert GetAlert(string alertCategoryType)
        {
            xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(Path.Combine(Util.ProgramDataLORRILIAPath, LORRILIA_ALERT_FILE));

            Alert alert = new Alert();

            foreach (XmlNode node in xmlDocument[ROOT_NODE])
            {
                if (node["id"].InnerText != alertCategoryType)
                {
                    continue;
                }

                alert.Category = node["category"].InnerText;
                alert.Description = node["description"].InnerText;
                alert.Id = node["id"].InnerText;

                if (node["ignored"].InnerText != "")
                {
                    alert.Ignored = Convert.ToBoolean(Convert.ToInt32(node["ignored"].InnerText));
                }

                alert.Menu = node["menu"].InnerText;
                // Unlike GetAlertList, module is copied even when empty, so an empty element gives
                // an empty string.
                alert.Module = node["module"].InnerText;
                alert.RemindMeType = Convert.ToInt32(node["remindMeType"].InnerText);

                if (node["remindMeDate"].InnerText != "")
                {
                    alert.RemindMeDate = node["remindMeDate"].InnerText;
                }

                if (node["targetPipe"] != null && node["targetPipe"].InnerText != "")
                {
                    alert.TargetPipe = node["targetPipe"].InnerText;
                }
                    
                alert.Title = node["title"].InnerText;
                alert.Type = node["type"].InnerText;

                // Empty visible text ends the search with Visible left at its default. Otherwise
                // the text is parsed and the loop still ends, so only the first match is read.
                if (node["visible"].InnerText == "")
                {
                    break;
                }

                alert.Visible = Convert.ToBoolean(Convert.ToInt32(node["visible"].InnerText));

                break;
            }

            return alert;
        }
    }
}
