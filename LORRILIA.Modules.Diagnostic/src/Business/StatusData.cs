/*
 * Keeps a list of diagnostic items, each with an id, a label and a status, in an XML file whose
 * path comes from a registry value, and holds a copy of it in memory. The constructor resolves the
 * path through getStatusXmlFilePath and loads the file. If that fails, it builds a default list
 * with NewStatusList, saves it and loads it again. Callers read items with GetInformation or
 * GetStatusValue and change the in-memory copy with UpdateXMLInMemory or
 * ReplaceXMLInMemoryWithNewStatusList. DumpXMLInMemoryToFile then writes that copy out, while
 * SaveStatusInfo and SetStatusValue write the file directly. Labels come from a locale resources
 * file picked by the front-end language, with en_US as the fallback.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using Microsoft.Win32;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Diagnostic.Entity;
using LORRILIA.Modules.Diagnostic.Data;

namespace LORRILIA.Modules.Diagnostic.Business
{
    class StatusData : Data, IStatusData
    {
        /// <summary>
        /// In-memory status document: a root "items" element whose "item" children each carry id,
        /// label and status attributes; every reader below assumes all three attributes exist.
        /// </summary>
        private XmlDocument xml;
        /// <summary>
        /// Resolved once in the constructor, with environment variables already expanded.
        /// </summary>
        private string statusFile;

        /// <summary>
        /// Static, so one lock serves every instance in the process; the constructor,
        /// DumpXMLInMemoryToFile and SaveStatusInfo take it.
        /// </summary>
        private static object LORRILIAStatusLock = new object();        

        /// <summary>
        /// These constants are child element names under "words" in resources.xml, passed to
        /// Translate; VIRUS, FIREWALL, WARRANTY and REC_MEDIA are reached only through
        /// TranslateFromId.
        /// </summary>
        private const string STORAGE = "StorageDevices";
        private const string MEMORY = "MemoryHeader";
        private const string BACKUP = "BackupHeader";
        private const string SW = "SoftwareUpdateTitle";
        private const string VIRUS = "VirusTitle";
        private const string FIREWALL = "FirewallTitle";
        private const string HW_SCAN = "HardwareCheckTitle";
        private const string DEVICE_MGR = "DeviceManager";
        private const string WARRANTY = "WarrantyTitle";
        private const string REC_MEDIA = "RecoveryMediaTitle";
        private const string PRODUCT_REG = "ProductRegistration";
        private const string BATTERY = "BatteryHeader";
        private const string PREDICTIVE = "PredictiveMonitoringTitle";

        /// <summary>
        /// Changes only the status attribute of every item whose id matches, since the loop does
        /// not stop at the first match; an unknown id changes nothing and adds no item, and nothing
        /// reaches disk until DumpXMLInMemoryToFile.
        /// </summary>
        public void UpdateXMLInMemory(StatusInfo status)
        {
            foreach (XmlElement itemElement in xml["items"])
            {
                if (StringHelper.Equals(itemElement.Attributes["id"].Value, status.Id))
                {
                    itemElement.Attributes["status"].Value = status.Status;
                }
            }
        }

        public void DumpXMLInMemoryToFile()
        {
            lock (LORRILIAStatusLock)
            {
                // Constructing the writer on a path creates or overwrites the file before any
                // content is written.
                var xtw = new XmlTextWriter(statusFile, System.Text.Encoding.UTF8);
                xtw.Formatting = Formatting.Indented;
                xml.Save(xtw);
                xtw.Close();
                // Broadcast only after Close, so listeners that reread the file see complete
                // content.
                Notifications.BroadcastAlertsChanged();
            }
        }

        /// <summary>
        /// Builds a new document instead of editing the old one, so items absent from the list are
        /// dropped and the order follows the list; each label is derived from the id via
        /// TranslateFromId and item.Label is ignored, so unknown ids get an empty label.
        /// </summary>
        public void ReplaceXMLInMemoryWithNewStatusList(List<StatusInfo> list)
        {
            XmlDocument statusList = new XmlDocument();
            XmlElement itemsElement = (XmlElement)statusList.AppendChild(statusList.CreateElement("items"));
            XmlElement itemElement = null;
            foreach (StatusInfo item in list)
            {
                itemElement = (XmlElement)itemsElement.AppendChild(statusList.CreateElement("item"));
                itemElement.SetAttribute("id", item.Id);
                itemElement.SetAttribute("label", TranslateFromId(item.Id));
                itemElement.SetAttribute("status", item.Status);
            }
            // The reference is swapped only after the document is fully built; the change is not
            // written to disk here.
            xml = statusList;
        }

        /// <summary>
        /// Reads xmlStatusPath2 under HKLM App Paths\LORRILIA.exe; a present value is returned
        /// expanded, a missing value or key is seeded from the settings DefaultStatusPath through a
        /// writable recursive call, and any exception is passed to ErrorHandler, returning whatever
        /// path held by then, often the empty string.
        /// </summary>
        private string getStatusXmlFilePath(bool writeValue)
        {
            string appPathsKey = "Software\\Microsoft\\Windows\\CurrentVersion\\App Paths";
            string exeKey = "\\LORRILIA.exe";
            string valueName = "xmlStatusPath2";
            string path = "";
            try
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(appPathsKey + exeKey, writeValue))
                {
                    if (key != null)
                    {
                        object value = key.GetValue(valueName);
                        if (value == null)
                        {
                            if (writeValue)
                            {
                                XmlDocument settings = new SettingsData().GetSettingsXml();
                                XmlElement defaultPath = settings["config"]["DefaultStatusPath"];
                                if (defaultPath != null)
                                {
                                    // If settings has no DefaultStatusPath element, path stays
                                    // empty and the empty string is what gets stored.
                                    path = defaultPath.InnerText;
                                }
                                // Stored as written and expanded only in the returned copy, so
                                // every later read expands it afresh.
                                key.SetValue(valueName, path, RegistryValueKind.String);
                                path = Environment.ExpandEnvironmentVariables(path);
                            }
                            else
                            {
                                // Recurses with writeValue true to reopen the same key writable;
                                // that call finds the value still missing and takes the seeding
                                // branch.
                                path = getStatusXmlFilePath(true);
                            }
                        }
                        else
                        {
                            path = Environment.ExpandEnvironmentVariables(value.ToString());
                        }
                    }
                    else
                    {
                        // After creating the key, the recursive call opens it and, finding no
                        // value, seeds it from settings.
                        using (RegistryKey createdKey = Registry.LocalMachine.CreateSubKey(appPathsKey + exeKey, RegistryKeyPermissionCheck.ReadWriteSubTree))
                        {
                            if (createdKey != null)
                            {
                                path = getStatusXmlFilePath(true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
            return path;
        }

        /// <summary>
        /// Runs entirely under the shared lock. A failed load is handled once by creating a default
        /// file, but the second Load is outside the try, so a failure there escapes the
        /// constructor.
        /// </summary>
        public StatusData()
        {
            lock (LORRILIAStatusLock)
            {
                try
                {
                    statusFile = getStatusXmlFilePath(false);                    
                    // Created before Load so the catch block has a document to load into.
                    xml = new XmlDocument();
                    xml.Load(statusFile);
                }
                catch (Exception)
                {
                    // file not found or empty

                    Logger.getInstance().info(new object[] { "Status file not found. Creating status file. Path = " + statusFile });

                    // CreateFirstStatusXml reaches SaveStatusInfo, which locks the same object
                    // again; Monitor locks are reentrant on the owning thread, so this does not
                    // block.
                    CreateFirstStatusXml();
                    xml.Load(statusFile);
                }
            }
        }

        /// <summary>
        /// Returns one StatusInfo per child of "items", in document order; an empty root yields an
        /// empty list.
        /// </summary>
        public List<StatusInfo> GetInformation()
        {
            List<StatusInfo> listStatus = new List<StatusInfo>();            
            foreach (XmlElement e in xml["items"])
            {
                var itemStatus = new StatusInfo();      
                itemStatus = BuildInstance(e);
                listStatus.Add(itemStatus);
            }
            return listStatus;
        }

        /// <summary>
        /// Keeps scanning after a match, so with duplicate ids the last matching item wins; returns
        /// null when none match.
        /// </summary>
        public StatusInfo GetStatusValue(string id)
        {
            StatusInfo itemStatus = null;
            foreach (XmlElement e in xml["items"])
            {
                if (StringHelper.Equals(e.Attributes["id"].Value, id))
                {
                    itemStatus = BuildInstance(e);
                }
            }
            return itemStatus;
        }

        /// <summary>
        /// Rewrites the whole file from the in-memory document, updating label and status of
        /// matching items in memory on the way. Unlike SaveStatusInfo, it writes without
        /// indentation and sends no notification.
        /// </summary>
        public void SetStatusValue(StatusInfo status)
        {
            XmlTextWriter xtw = new XmlTextWriter(statusFile, System.Text.Encoding.UTF8);
            xtw.WriteStartDocument();
            xtw.WriteStartElement("items");
            foreach (XmlElement e in xml["items"])
            {
                xtw.WriteStartElement("item");
                if (StringHelper.Equals(e.Attributes["id"].Value, status.Id))
                {
                    e.Attributes["label"].Value = status.Label;
                    e.Attributes["status"].Value = status.Status;
                }
                xtw.WriteStartAttribute("id");                
                xtw.WriteValue(e.Attributes["id"].Value);
                xtw.WriteEndAttribute();
                xtw.WriteStartAttribute("label");                
                xtw.WriteValue(e.Attributes["label"].Value);
                xtw.WriteEndAttribute();
                xtw.WriteStartAttribute("status");                
                xtw.WriteValue(e.Attributes["status"].Value);
                xtw.WriteEndAttribute();
                xtw.WriteEndElement();
            }
            xtw.WriteEndElement();
            xtw.WriteEndDocument();
            xtw.Close();
        }

        /// <summary>
        /// Overwrites the file with exactly the given list and labels as passed; the in-memory
        /// document is left unchanged, so it may differ from disk until reloaded or replaced.
        /// </summary>
        public void SaveStatusInfo(List<StatusInfo> listStatus)
        {
            lock (LORRILIAStatusLock)
            {
                var xtw = new XmlTextWriter(statusFile, System.Text.Encoding.UTF8);
                xtw.Formatting = Formatting.Indented;
                xtw.WriteStartDocument();
                xtw.WriteStartElement("items");
                foreach (StatusInfo itemStatus in listStatus)
                {
                    xtw.WriteStartElement("item");
                    xtw.WriteStartAttribute("id");
                    xtw.WriteValue(itemStatus.Id);
                    xtw.WriteEndAttribute();
                    xtw.WriteStartAttribute("label");
                    xtw.WriteValue(itemStatus.Label);
                    xtw.WriteEndAttribute();
                    xtw.WriteStartAttribute("status");
                    xtw.WriteValue(itemStatus.Status);
                    xtw.WriteEndAttribute();
                    xtw.WriteEndElement();
                }
                xtw.WriteEndElement();
                xtw.WriteEndDocument();
                xtw.Close();
                Notifications.BroadcastAlertsChanged();
            }
        }

        /// <summary>
        /// A missing attribute makes the indexer return null, so .Value throws
        /// NullReferenceException.
        /// </summary>
        private StatusInfo BuildInstance(XmlElement xmlElement)
        {
            return new StatusInfo()
            {
                Id = xmlElement.Attributes["id"].Value,
                Label = xmlElement.Attributes["label"].Value,
                Status = xmlElement.Attributes["status"].Value
            };            
        }

        /// <summary>
        /// Builds the default list: one item per monitor whose IsValid check passes, in a fixed
        /// order, each starting with status "None". For example, on a notebook where every check
        /// passes, it yields nine items, with batteryScreen last. One DataFactory is shared by the
        /// monitors that take it.
        /// </summary>
        public List<StatusInfo> NewStatusList()
        {
            var listStatus = new List<StatusInfo>();
            DataFactory dataFactory = new DataFactory();
            if (new StorageDeviceMonitorBusiness(dataFactory).IsValid())
            {                
                StatusInfo itemStatus = new StatusInfo("hardDriveScreen", Translate(STORAGE), "None");
                listStatus.Add(itemStatus);
            }
            if (new MemoryMonitorBusiness(dataFactory).IsValid())
            {                
                StatusInfo itemStatus = new StatusInfo("memoryScreen", Translate(MEMORY), "None");
                listStatus.Add(itemStatus);
            }
            if(new BackupBusiness().IsValid())
            {                
                StatusInfo itemStatus = new StatusInfo("backupScreen", Translate(BACKUP), "None");
                listStatus.Add(itemStatus);
            }
            if(new SoftwareUpdateBusiness().IsValid())
            {                
                StatusInfo itemStatus = new StatusInfo("latestUpdatesScreen", Translate(SW), "None");
                listStatus.Add(itemStatus);
            }
            if (new DiagBusiness().IsValid())
            {                
                StatusInfo itemStatus = new StatusInfo("hardwareCheckScreen", Translate(HW_SCAN), "None");
                listStatus.Add(itemStatus);
            }
            if(new DeviceManagerBusiness().IsValid())
            {                
                StatusInfo itemStatus = new StatusInfo("deviceManagerScreen", Translate(DEVICE_MGR), "None");
                listStatus.Add(itemStatus);
            }            
            if (new PredictiveMonitorBusiness(dataFactory).IsValid())
            {                
                StatusInfo itemStatus = new StatusInfo("predictiveScreen", Translate(PREDICTIVE), "None");
                listStatus.Add(itemStatus);
            }
            if(new ProductRegistrationBusiness().IsValid())
            {                
                StatusInfo itemStatus = new StatusInfo("productRegistrationScreen", Translate(PRODUCT_REG), "None");
                listStatus.Add(itemStatus);
            }
            // The && short-circuits, so the battery monitor is not even constructed when
            // IsNotebook is false.
            if (IsNotebook() && new BatteryMonitorBusiness(dataFactory).IsValid())
            {
                StatusInfo itemStatus = new StatusInfo("batteryScreen", Translate(BATTERY), "None");
                listStatus.Add(itemStatus);
            }
            return listStatus;
        }

        private void CreateFirstStatusXml()
        {
            // Labels here are translated when the list is built and stored as given by
            // SaveStatusInfo.
            List<StatusInfo> listStatus = NewStatusList();
            SaveStatusInfo(listStatus);
        }

        /// <summary>
        /// Cached per instance; once filled, a later change of front-end language does not affect
        /// this instance.
        /// </summary>
        private string globalizationPath = String.Empty;
        private string GlobalizationPath
        {
            get
            {
                if (String.IsNullOrEmpty(this.globalizationPath))
                {
                    string currentLanguage = FrontEndCulture.Language;
                    string rootPath = Util.LORRILIARootPath;
                    DirectoryInfo dirInfo = new DirectoryInfo(rootPath);
                    // The {0} placeholder takes the language, e.g. "fr_FR" gives
                    // root\resources\locale\fr_FR\resources.xml; if that file is missing, the
                    // en_US path is used without checking that it exists.
                    rootPath = Path.Combine(rootPath, "resources\\locale\\{0}\\resources.xml");
                    this.globalizationPath = String.Format(rootPath, currentLanguage);
                    if (!File.Exists(this.globalizationPath))
                    {
                        this.globalizationPath = String.Format(rootPath, "en_US");
                    }
                }
                return this.globalizationPath;
            }
        }

        /// <summary>
        /// Loads and parses the resources file on every call, so NewStatusList may read it up to
        /// nine times; an absent token makes the indexer return null and InnerText throw.
        /// </summary>
        private string Translate(string globalizationToken)
        {
            XmlDocument xs = new XmlDocument();
            xs.Load(this.GlobalizationPath);
            return xs["words"][globalizationToken].InnerText;
        }

        /// <summary>
        /// Maps each known screen id to its resource token; unknown ids return "" without reading
        /// the resources file.
        /// </summary>
        public string TranslateFromId(string id)
        {
            switch (id)
            {
                case "hardDriveScreen":
                    return Translate(STORAGE);
                case "memoryScreen":
                    return Translate(MEMORY);
                case "backupScreen":
                    return Translate(BACKUP);
                case "latestUpdatesScreen":
                    return Translate(SW);
                case "virusScreen":
                    return Translate(VIRUS);
                case "firewallScreen":
                    return Translate(FIREWALL);
                case "hardwareCheckScreen":
                    return Translate(HW_SCAN);
                case "deviceManagerScreen":
                    return Translate(DEVICE_MGR);
                case "warrantyScreen":
                    return Translate(WARRANTY);
                case "productRegistrationScreen":
                    return Translate(PRODUCT_REG);
                case "predictiveScreen":
                    return Translate(PREDICTIVE);
                case "recoveryMediaScreen":
                    return Translate(REC_MEDIA);
                case "batteryScreen":
                    return Translate(BATTERY);
                default:
                    return "";
            }
        }

        /// <summary>
        /// Removes only the file; the in-memory document survives, and a later
        /// DumpXMLInMemoryToFile or SetStatusValue would recreate the file from it.
        /// </summary>
        public void Delete()
        {
            if( File.Exists(statusFile) )
            {
                File.Delete(statusFile);
            }
        }
    }
}
