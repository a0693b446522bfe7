/*
 * Persists alerts to an XML file in the program-data folder and reads them back. CreateAlertFile
 * turns each alert into an alert element. Its child elements come from a whitelist of Alert
 * properties found by reflection, and the whole file is then overwritten. GetAlertList, GetAlert
 * and RemoveAlert reload the file and look children up by their lower-camel names. Every public
 * method replaces the shared static xmlDocument, and CreateAlert builds its nodes in whatever
 * document that field holds, so the field must be assigned first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Xml;

namespace LORRILIA.Core.Alerts
{
    internal static class AlertFileWriter
    {
        private static XmlDocument xmlDocument;

        private static System.Xml.XmlElement itemElement;
        private static string LORRILIA_ALERT_FILE = "alerts.xml";
        private static string ROOT_NODE = "lstAlerts";
        private static string CHILD_NODE = "alert";

        /// <summary>
        /// Null entries are skipped, so the result can be shorter than the input, and a null list
        /// throws when it is enumerated. This must run after xmlDocument is assigned, because
        /// CreateAlert creates its nodes in that document and they can only be appended there.
        /// </summary>
        private static List<XmlNode> ConvertToNodes(List<Alert> lstAlerts)
        {
            List<XmlNode> xmlNodeList = new List<XmlNode>();

            foreach (Alert alert in lstAlerts)
            {
                if (alert != null)
                {
                    xmlNodeList.Add(CreateAlert(alert));
                }
            }
            return xmlNodeList;
        }

        public static void CreateAlertFile(List<Alert> lstAlerts)
        {
            xmlDocument = new XmlDocument();
            List<XmlNode> nodes = ConvertToNodes(lstAlerts);

            XmlDeclaration xmldecl;
            xmldecl = xmlDocument.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
            // A new document has no root, so root is null here and InsertBefore appends the
            // declaration as the first child. The root element added later therefore comes after
            // it.
            XmlElement root = xmlDocument.DocumentElement;
            xmlDocument.InsertBefore(xmldecl, root);

            itemElement = xmlDocument.CreateElement("lstAlerts");

            foreach (XmlNode node in nodes)
            {
                itemElement.AppendChild(node);
            }
            // ImportNode deep-copies the element into xmlDocument, and that copy, not the
            // original, becomes the document's root.
            itemElement = (XmlElement)xmlDocument.ImportNode(itemElement, true);
            xmlDocument.AppendChild(itemElement);

            // Save does not create missing folders, so the directory is created first. Save then
            // replaces any existing file with this complete list.
            var dirInfo=new DirectoryInfo(Util.ProgramDataLORRILIAPath);
            if (dirInfo.Exists==false)
            {
                dirInfo.Create();
            }
            xmlDocument.Save( Path.Combine(Util.ProgramDataLORRILIAPath, LORRILIA_ALERT_FILE));
        }

        /// <summary>
        /// Child order follows GetProperties, which reflection does not guarantee, but the readers
        /// look children up by name. For example, RemindMeDate becomes remindMeDate, a true Boolean
        /// is written as 1 and a null value gives an empty element.
        /// </summary>
        public static XmlNode CreateAlert(Alert alert)
        {


            XmlNode xmlnode = xmlDocument.CreateNode(XmlNodeType.Element, CHILD_NODE, "");

            PropertyInfo[] list = typeof(Alert).GetProperties();
            string XMLValue = string.Empty;
            foreach (PropertyInfo property in list)
            {
                if (IsValidAlertProperty(property.Name))
                {
                    if (property.GetValue(alert, null) != null)
                    {
                        // Only properties typed exactly as Boolean become 1 or 0. The readers turn
                        // them back with Convert.ToInt32 and then ToBoolean.
                        if (property.PropertyType == typeof(Boolean))
                        {
                            XMLValue = property.GetValue(alert, null).ToString() == "True" ? "1" : "0";
                        }
                        else
                        {
                            XMLValue = property.GetValue(alert, null).ToString();
                        }

                    }
                    else
                    {
                        XMLValue = "";
                    }
                    // Only the first character is lowercased, so ImgToken becomes imgToken and
                    // TargetPipe becomes targetPipe, the names the readers index by.
                    var name = property.Name.Substring(0, 1).ToLower() + property.Name.Substring(1, property.Name.Length - 1);
                    var node = xmlDocument.CreateNode(XmlNodeType.Element, name, "");
                    node.InnerText = XMLValue;
                    xmlnode.AppendChild(node);
                }
            }
            return xmlnode;
        }
        /// <summary>
        /// This is a case-sensitive whitelist of the thirteen properties that are written; every
        /// other Alert property is left out of the file.
        /// </summary>
        public static bool IsValidAlertProperty(string name)
        {
            List<string> validProperties = new List<string> { "Id", "Type", "Title", "Description", "Menu", "Category", "Module", "TargetPipe", "ImgToken", "RemindMeDate", "RemindMeType", "Visible", "Ignored" };
            return validProperties.Contains(name);
        }

        /// <summary>
        /// Returns an empty list when the file is absent. A parse error, such as a missing required
        /// element or a non-numeric value, goes to ErrorHandler instead of being thrown, and the
        /// alerts parsed before it are still returned.
        /// </summary>
        public static List<Alert> GetAlertList()
        {
            xmlDocument = new XmlDocument();
            // With no resolver, the loader does not fetch external resources such as DTDs
            // referenced by the file.
            xmlDocument.XmlResolver = null;
            List<Alert> lstAlerts = new List<Alert>();
            if (File.Exists(Path.Combine(Util.ProgramDataLORRILIAPath, LORRILIA_ALERT_FILE)))
            {
                try
                {
                    xmlDocument.Load(Path.Combine(Util.ProgramDataLORRILIAPath, LORRILIA_ALERT_FILE));
                    // Indexing the document by name yields the root element. If the root has
                    // another name this is null, and the loop throws into the catch block.
                    foreach (XmlNode item in xmlDocument["lstAlerts"])
                    {
                        if (!item.Equals(null))
                        {
                            Alert alertList = null;


                            alertList = new Alert();
                            alertList.Category = item["category"].InnerText;
                            alertList.Description = item["description"].InnerText;
                            alertList.Id = item["id"].InnerText;
                            // An empty value keeps the Alert's default. Otherwise any non-zero
                            // integer means true, so "1" becomes 1 and then true.
                            if (item["ignored"].InnerText != "")
                            {
                                alertList.Ignored = Convert.ToBoolean(Convert.ToInt32(item["ignored"].InnerText));
                            }
                            alertList.Menu = item["menu"].InnerText;
                            if (!item["module"].Equals(null) && item["module"].InnerText != "")
                            {
                                alertList.Module = item["module"].InnerText;
                            }
                            alertList.ImgToken = item["imgToken"].InnerText;
                            // Nothing checks this value for empty, so an empty or missing
                            // remindMeType throws and ends the parse through the catch block.
                            alertList.RemindMeType = Convert.ToInt32(item["remindMeType"].InnerText);
                            if (item["remindMeDate"].InnerText != "")
                            {
                                alertList.RemindMeDate = item["remindMeDate"].InnerText;
                            }
                            if (item["targetPipe"] != null)
                            {
                                if (item["targetPipe"].InnerText != "")
                                {
                                    alertList.TargetPipe = item["targetPipe"].InnerText;
                                }
                            }
                            alertList.Title = item["title"].InnerText;
                            alertList.Type = item["type"].InnerText;
                            if (item["visible"].InnerText != "")
                            {
                                alertList.Visible = Convert.ToBoolean(Convert.ToInt32(item["visible"].InnerText));
                            }
                            lstAlerts.Add(alertList);

                        }


                    }
                }
                catch (Exception exc)
                {
                    ErrorHandler.getInstance().Handle(exc);
                }
            }
            return lstAlerts;
        }

        /// <summary>
        /// Removes only the first alert whose id equals the argument, and rewrites the file only
        /// when such an alert was found. There is no existence check or catch, so a missing or
        /// malformed file throws to the caller.
        /// </summary>
        public static void RemoveAlert(string alertCategoryType)
        {
            xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(Path.Combine(Util.ProgramDataLORRILIAPath, LORRILIA_ALERT_FILE));
            XmlNode targetNode = null;
            foreach (XmlNode item in xmlDocument["lstAlerts"])
            {
                if (item["id"].InnerText == alertCategoryType)
                {
                    targetNode = item;
                    break;
                }
            }
            if (targetNode != null)
            {
                xmlDocument["lstAlerts"].RemoveChild(targetNode);
                xmlDocument.Save(Path.Combine(Util.ProgramDataLORRILIAPath, LORRILIA_ALERT_FILE));
            }
        }


        /// <summary>
        /// Always returns an Alert: when no id matches, the result is a new, unfilled Alert. Unlike
        /// GetAlertList, it copies module even when empty, does not read imgToken, and lets load or
        /// parse errors reach the caller.
        /// </summary>
        public static Alert GetAlert(string alertCategoryType)
        {
            xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.Load(Path.Combine(Util.ProgramDataLORRILIAPath, LORRILIA_ALERT_FILE));
            Alert alertList = new Alert();
            foreach (XmlNode item in xmlDocument["lstAlerts"])
            {
                if (item["id"].InnerText != alertCategoryType)
                {
                    continue;
                }

                alertList.Category = item["category"].InnerText;
                alertList.Description = item["description"].InnerText;
                alertList.Id = item["id"].InnerText;
                if (item["ignored"].InnerText != "")
                {
                    alertList.Ignored = Convert.ToBoolean(Convert.ToInt32(item["ignored"].InnerText));
                }
                alertList.Menu = item["menu"].InnerText;
                alertList.Module = item["module"].InnerText;
                alertList.RemindMeType = Convert.ToInt32(item["remindMeType"].InnerText);
                if (item["remindMeDate"].InnerText != "")
                {
                    alertList.RemindMeDate = item["remindMeDate"].InnerText;
                }
                if (item["targetPipe"] != null)
                {
                    if (item["targetPipe"].InnerText != "")
                    {
                        alertList.TargetPipe = item["targetPipe"].InnerText;

                    }
                }
                alertList.Title = item["title"].InnerText;
                alertList.Type = item["type"].InnerText;
                if (item["visible"].InnerText != "")
                {
                    alertList.Visible = Convert.ToBoolean(Convert.ToInt32(item["visible"].InnerText));
                }
                break;

            }
            return alertList;
        }
    }
}
