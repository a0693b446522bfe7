/*
 * Keeps the alert status list as an XML document in memory, backed by a file whose path comes from
 * a machine-wide registry value. The constructor resolves that path and loads the file; if loading
 * fails it builds a default list from the module's business checks, writes it, and loads it again.
 * GetInformation and GetStatusValue turn item elements with id, label and status attributes into
 * StatusInfo objects. Updates either edit the in-memory document and flush it later with
 * DumpXMLInMemoryToFile, or write the file directly through SetStatusValue and SaveStatusInfo.
 * Labels come from a per-language resources.xml, and one static lock shared by every instance
 * covers construction, SaveStatusInfo and DumpXMLInMemoryToFile.
 */
using System;
using System.Xml;
using System.IO;
using System.Text;
using LORRILIA.Modules.SystemInformation.Entity;
using LORRILIA.Modules.SystemInformation.Business;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using Microsoft.Win32;
using System.Collections.Generic;

namespace LORRILIA.Modules.SystemInformation.Data
{
    /**
    * This is the Data class for the StatusData objects
    * This class reads all status data from the xml when it is created
    * This class also updates and replaces the status xml file as needed
    */
    internal class StatusData
        : Data, IStatusData, IData
    {
        /// <summary>
        /// Resource keys that Translate looks up under the words element of resources.xml;
        /// TranslateFromId pairs each one with an item id.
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
        /// In-memory copy of the status file with root element items;
        /// ReplaceXMLInMemoryWithNewStatusList swaps it out as a whole.
        /// </summary>
        private XmlDocument xml;
        private string statusFile;

        /**
         * UpdateXMLInMemory(StatusInfo status)
         * This is used to replace the status of the in-memory item with the same id.
         */
        public void UpdateXMLInMemory(StatusInfo status)
        {
            // Only the status attribute changes and the label is kept. Every item with a matching
            // id is updated, an unknown id changes nothing, and nothing reaches disk until
            // DumpXMLInMemoryToFile.
            foreach (XmlElement item in xml["items"])
            {
                if (StringHelper.Equals(item.Attributes["id"].Value, status.Id))
                    item.Attributes["status"].Value = status.Status;
            }
        }

        public void DumpXMLInMemoryToFile()
        {
            // Writing and broadcasting under the shared lock keeps this from interleaving with
            // SaveStatusInfo or a constructor running in another instance.
            lock (LORRILIAStatusLock)
            {
                // Opening the writer on the path overwrites the existing file with the current
                // in-memory document.
                XmlTextWriter writer = new XmlTextWriter(statusFile, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                xml.Save(writer);
                writer.Close();
                // Listeners are told of the change only after the writer has closed the file.
                Notifications.BroadcastAlertsChanged();
            }
        }

        /// <summary>
        /// Each label is recomputed from the id through TranslateFromId, so the Label on the
        /// incoming StatusInfo is not used, and an id without a mapping gets an empty label. The
        /// current document stays in use until the new one is complete, and the result is kept in
        /// memory only.
        /// </summary>
        public void ReplaceXMLInMemoryWithNewStatusList(List<StatusInfo> list)
        {
            XmlDocument newXml = new XmlDocument();
            XmlElement root = (XmlElement)newXml.AppendChild(newXml.CreateElement("items"));
            XmlElement newItem = null;
            foreach (StatusInfo item in list)
            {
                newItem = (XmlElement)root.AppendChild(newXml.CreateElement("item"));
                newItem.SetAttribute("id", item.Id);
                newItem.SetAttribute("label", TranslateFromId(item.Id));
                newItem.SetAttribute("status", item.Status);
            }
            xml = newXml;
        }

        /// <summary>
        /// Returns the expanded path stored in value xmlStatusPath2 under the HKLM key. A read-only
        /// open that finds the key but not the value calls again with writeValue true, which seeds
        /// the value from config/DefaultStatusPath in settings.xml, or an empty string if that
        /// element is absent. A missing key is created and then reopened through the same recursive
        /// call. Any exception goes to ErrorHandler, and whatever was gathered so far is returned,
        /// possibly an empty string.
        /// </summary>
        private string getStatusXmlFilePath(bool writeValue)
        {
            string basePath = @"Software\Microsoft\Windows\CurrentVersion\App Paths";
            string exePath = @"\LSC.exe";
            string keyName = @"xmlStatusPath2";
            string regValueString = "";

            try
            {
                using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey(basePath + exePath, writeValue))
                {
                    if (subKey != null)
                    {
                        object regValueObject = subKey.GetValue(keyName);
                        if (regValueObject == null)
                        {
                            //Create new keys with a default value derived from a default value in settings.xml
                            if (writeValue)
                            {
                                XmlDocument settingXml = new SettingsData().GetSettingsXml();
                                XmlElement xmlCurrPath = settingXml["config"]["DefaultStatusPath"];
                                if (xmlCurrPath != null)
                                    regValueString = xmlCurrPath.InnerText;

                                // The registry keeps the unexpanded form; only the returned copy
                                // has environment variables expanded.
                                subKey.SetValue(keyName, regValueString, RegistryValueKind.String);
                                regValueString = Environment.ExpandEnvironmentVariables(regValueString);
                            }
                            else
                            {
                                //We found the LORRILIA.exe registry key, but there isn't an xmlStatusPath key in there. Thus, make sure the key that told us where status.xml is, exists.
                                regValueString = getStatusXmlFilePath(true);
                            }
                        }
                        else
                            regValueString = Environment.ExpandEnvironmentVariables(regValueObject.ToString());
                    }
                    else
                    {
                        // The key is created first so that the recursive call can open it for
                        // writing and seed the value.
                        using (RegistryKey newSubKey = Registry.LocalMachine.CreateSubKey(basePath + exePath, RegistryKeyPermissionCheck.ReadWriteSubTree))
                        {
                            if (newSubKey != null)
                                regValueString = getStatusXmlFilePath(true);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
            }

            return regValueString;
        }

        public StatusData()
        {
            // The shared lock keeps two instances from creating or loading the file at the same
            // time.
            lock (LORRILIAStatusLock)
            {
                try
                {
                    statusFile = getStatusXmlFilePath(false);
                    xml = new XmlDocument();
                    // With no resolver, loading does not fetch external resources such as DTDs
                    // that the file refers to.
                    xml.XmlResolver = null;
                    xml.Load(statusFile);
                }
                catch (Exception)
                {
                    // Any failure, a missing file or unreadable XML alike, regenerates the file:
                    // CreateFirstStatusXml overwrites it. The second Load is not caught, so if it
                    // fails again the exception leaves the constructor.
                    Logger.getInstance().info("Status file not found. Creating status file. Path = " + statusFile);
                    CreateFirstStatusXml();
                    xml.Load(statusFile);
                }
            }
        }

        public List<StatusInfo> GetInformation()
        {
            // Yields one StatusInfo per item in document order; every child of items must be an
            // element carrying id, label and status, or BuildInstance throws.
            List<StatusInfo> StatusList = new List<StatusInfo>();

            StatusInfo item;
            foreach (XmlElement statusItem in xml["items"])
            {
                item = new StatusInfo();
                item = BuildInstance(statusItem);
                StatusList.Add(item);
            }

            return StatusList;
        }

        public StatusInfo GetStatusValue(string id)
        {
            // The loop does not stop at the first match, so with duplicate ids the last one wins;
            // null means no item matched.
            StatusInfo status = null;

            foreach (XmlElement statusItem in xml["items"])
            {
                if (StringHelper.Equals(statusItem.Attributes["id"].Value, id))
                    status = BuildInstance(statusItem);
            }
            return status;
        }

        /**
        * This function replaces the XML node matching the status
        * received as a parameter and writes all items to the status file
        */
        public void SetStatusValue(StatusInfo status)
        {

            // Rewrites the whole file from the in-memory document. Unlike SaveStatusInfo it runs
            // outside the shared lock and sends no change notification.
            XmlTextWriter writer = new XmlTextWriter(statusFile, Encoding.UTF8);

            writer.WriteStartDocument();
            writer.WriteStartElement("items");

            foreach (XmlElement item in xml["items"])
            {
                writer.WriteStartElement("item");
                // The matching item is changed in memory before its attributes are written, so the
                // file and memory agree afterwards.
                if (StringHelper.Equals(item.Attributes["id"].Value, status.Id))
                {
                    item.Attributes["label"].Value = status.Label;
                    item.Attributes["status"].Value = status.Status;
                }
                writer.WriteStartAttribute("id");
                writer.WriteValue(item.Attributes["id"].Value);
                writer.WriteEndAttribute();

                writer.WriteStartAttribute("label");
                writer.WriteValue(item.Attributes["label"].Value);
                writer.WriteEndAttribute();

                writer.WriteStartAttribute("status");
                writer.WriteValue(item.Attributes["status"].Value);
                writer.WriteEndAttribute();

                writer.WriteEndElement();
            }

            writer.WriteEndElement();
            writer.WriteEndDocument();
            writer.Close();
        }

        /**
        * This method is to dump all status objects onto the StatusXML file
        */
        public void SaveStatusInfo(List<StatusInfo> listStatus)
        {
            // Writes the given list as it stands, labels included, and leaves the in-memory
            // document untouched, so the two can differ until the next load; an empty list gives
            // an empty items element.
            lock (LORRILIAStatusLock)
            {
                XmlTextWriter writer = new XmlTextWriter(statusFile, Encoding.UTF8);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();
                writer.WriteStartElement("items");

                foreach (StatusInfo status in listStatus)
                {
                    writer.WriteStartElement("item");

                    writer.WriteStartAttribute("id");
                    writer.WriteValue(status.Id);
                    writer.WriteEndAttribute();

                    writer.WriteStartAttribute("label");
                    writer.WriteValue(status.Label);
                    writer.WriteEndAttribute();

                    writer.WriteStartAttribute("status");
                    writer.WriteValue(status.Status);
                    writer.WriteEndAttribute();

                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Close();
                Notifications.BroadcastAlertsChanged();
            }
        }

        private StatusInfo BuildInstance(XmlElement xmlElement)
        {
            // All three attributes must be present; a missing one makes Attributes return null and
            // the access throw.
            return new StatusInfo()
            {
                Id = xmlElement.Attributes["id"].Value,
                Label = xmlElement.Attributes["label"].Value,
                Status = xmlElement.Attributes["status"].Value
            };
        }

        /**
        * these are all of the business creations to decide to create or not create the status objects
        */
        public List<StatusInfo> NewStatusList()
        {
            // Each entry starts with status "None" and is added only when its business reports
            // IsValid, in this fixed order; battery also needs IsNotebook. Every Translate call
            // reloads resources.xml.
            List<StatusInfo> StatusList = new List<StatusInfo>();

            StatusInfo statusItem;

            // One DataFactory is shared by the three monitor businesses whose constructors take
            // one.
            DataFactory df = new DataFactory();

            if (new StorageDeviceMonitorBusiness(df).IsValid())
            {
                statusItem = new StatusInfo("hardDriveScreen", Translate(STORAGE), "None");
                StatusList.Add(statusItem);
            }

            if (new MemoryMonitorBusiness(df).IsValid())
            {
                statusItem = new StatusInfo("memoryScreen", Translate(MEMORY), "None");
                StatusList.Add(statusItem);
            }

            if (new BackupBusiness().IsValid())
            {
                statusItem = new StatusInfo("backupScreen", Translate(BACKUP), "None");
                StatusList.Add(statusItem);
            }

            if (new SoftwareUpdateBusiness().IsValid())
            {
                statusItem = new StatusInfo("latestUpdatesScreen", Translate(SW), "None");
                StatusList.Add(statusItem);
            }

            if (new DeviceManagerBusiness().IsValid())
            {
                statusItem = new StatusInfo("deviceManagerScreen", Translate(DEVICE_MGR), "None");
                StatusList.Add(statusItem);
            }

            if (new ProductRegistrationBusiness().IsValid())
            {
                statusItem = new StatusInfo("productRegistrationScreen", Translate(PRODUCT_REG), "None");
                StatusList.Add(statusItem);
            }

            if (IsNotebook() && new BatteryMonitorBusiness(df).IsValid())
            {
                statusItem = new StatusInfo("batteryScreen", Translate(BATTERY), "None");
                StatusList.Add(statusItem);
            }
            return StatusList;
        }

        private void CreateFirstStatusXml()
        {
            // Called only from the constructor's catch, which already holds the lock;
            // SaveStatusInfo takes it again, which C# lock allows on the same thread.
            List<StatusInfo> listStatus = NewStatusList();

            SaveStatusInfo(listStatus);
        }

        /// <summary>
        /// Cached per instance; the path is worked out on first use.
        /// </summary>
        private string globalizationPath = string.Empty;

        private string GlobalizationPath
        {
            get
            {
                if (string.IsNullOrEmpty(globalizationPath))
                {
                    // Builds root\resources\locale\<lang>\resources.xml, so lang "fr_FR" gives
                    // ...\locale\fr_FR\resources.xml. It falls back to en_US when that file is
                    // missing, and the fallback path itself is not checked.
                    string lang = FrontEndCulture.Language;

                    string resourcePath = Util.LORRILIARootPath;
                    DirectoryInfo thisDir = new DirectoryInfo(resourcePath);

                    resourcePath = Path.Combine(resourcePath, @"resources\locale\{0}\resources.xml");

                    globalizationPath = string.Format(resourcePath, lang);
                    if (!File.Exists(globalizationPath))
                    {
                        globalizationPath = string.Format(resourcePath, "en_US");
                    }
                }
                return globalizationPath;
            }
        }

        private string Translate(string globalizationToken)
        {
            // The file is loaded on every call, and a token missing under words throws when
            // InnerText is read.
            XmlDocument resources = new XmlDocument();
            resources.XmlResolver = null;
            resources.Load(GlobalizationPath);
            return resources["words"][globalizationToken].InnerText;
        }

        public string TranslateFromId(string id)
        {
            // An unknown or null id falls to default and returns an empty string without reading
            // resources.
            switch (id)
            {
                case "hardDriveScreen": return Translate(STORAGE);
                case "memoryScreen": return Translate(MEMORY);
                case "backupScreen": return Translate(BACKUP);
                case "latestUpdatesScreen": return Translate(SW);
                case "virusScreen": return Translate(VIRUS);
                case "firewallScreen": return Translate(FIREWALL);
                case "hardwareCheckScreen": return Translate(HW_SCAN);
                case "deviceManagerScreen": return Translate(DEVICE_MGR);
                case "warrantyScreen": return Translate(WARRANTY);
                case "productRegistrationScreen": return Translate(PRODUCT_REG);
                case "predictiveScreen": return Translate(PREDICTIVE);
                case "recoveryMediaScreen": return Translate(REC_MEDIA);
                case "batteryScreen": return Translate(BATTERY);
                default: return "";
            }
        }

        public void Delete()
        {
            // Only the file is removed; the in-memory document stays, and a later
            // DumpXMLInMemoryToFile writes it back.
            if (File.Exists(statusFile))
            {
                File.Delete(statusFile);
            }
        }

        /// <summary>
        /// Static, so every StatusData instance shares one lock over the same file.
        /// </summary>
        private static object LORRILIAStatusLock = new object();
    }
}
