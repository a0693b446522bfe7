using System;
using System.Globalization;
using System.IO;
using System.Xml;

using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Support.ComEvritraEvritraWarrantyAPI;
using LORRILIA.Modules.Support.Data;
using LORRILIA.Modules.Support.Entity;

namespace LORRILIA.Modules.Support.Business
{
    class WarrantyData : Data, IWarrantyData
    {
        
        private string settingsFilePath = Path.Combine( Util.ProgramDataLORRILIAPath, "settings.xml" );

        public WarrantyData()
            : base()
        {}

        public bool HasCachedWarranty()
        {
            bool hasCachedInfo = false;
            SettingsInfo settingsInfo = new SettingsMonitorBusiness(new DataFactory()).GetInformation();
            string warrantyWED = settingsInfo.WarrantyWED;
            string warrantySDFDesc = settingsInfo.WarrantySDFDesc;
            try
            {
                DateTime warrantyDate;
                if ((!String.IsNullOrEmpty(warrantyWED))
                    && (DateTime.TryParse(warrantyWED, new CultureInfo("en-US"), DateTimeStyles.None, out warrantyDate))
                    && (!String.IsNullOrEmpty(warrantySDFDesc)))
                {
                    hasCachedInfo = true;
                }
            }
            catch (Exception exc)
            {
                ErrorHandler.getInstance().Handle(exc);
            }
            return hasCachedInfo;
        }

        public void CacheWarrantyData(WarrantyInfo warranty)
        {
            XmlDocument settingsXML = new XmlDocument();
            settingsXML.XmlResolver = null;
            settingsXML.Load(settingsFilePath);
            settingsXML["config"]["WarrantyWED"].InnerText = Convert.ToDateTime(warranty.wed, new CultureInfo("en-US")).ToString("MM/dd/yyyy HH:mm", new CultureInfo("en-US"));
            settingsXML["config"]["WarrantySDFDesc"].InnerText = warranty.type;
            settingsXML["config"]["WarrantyWEDLastServerAcessDate"].InnerText = DateTime.Now.ToString("MM/dd/yyyy HH:mm", new CultureInfo("en-US"));
            settingsXML.Save(settingsFilePath);
        }

        public WarrantyInfo GetWarrantyFromEvritraServer()
        {
            InternetConnectionData internetConnection = new InternetConnectionData();
            InitialValuesMonitorBusiness initValuesMonitor = new InitialValuesMonitorBusiness(new DataFactory());
            InitialValuesInfo initValues = initValuesMonitor.GetInformation();

            WarrantyInfo warrantyInfo = null;

            IBaseWarranty.IBaseInfo iBaseInfo = null;

            try
            {
                if (internetConnection.IsConnectedToInternet())
                {
                    IBaseWarranty iBaseWarranty = new IBaseWarranty();
                    iBaseInfo = iBaseWarranty.GetWarrantyInfo(initValues.Product, initValues.SerialNumber);
                    warrantyInfo = new WarrantyInfo();
                    if (iBaseInfo != null)
                    {
                        if (String.IsNullOrEmpty(iBaseInfo.ErrorMsg))
                        {
                            warrantyInfo.serial = initValues.SerialNumber;
                            warrantyInfo.product = initValues.Product;
                            warrantyInfo.batteryBarCode = iBaseInfo.BatteryBarcode;
                            warrantyInfo.wed = Util.GetFormattedDate(iBaseInfo.UpgradeSystemWarrantyEndDate);
                            if (String.IsNullOrEmpty(warrantyInfo.wed))
                            {
                                warrantyInfo.wed = Util.GetFormattedDate(iBaseInfo.BaseSystemWarrantyEndDate);
                            }
                            warrantyInfo.batteryWED = Util.GetFormattedDate(iBaseInfo.UpgradeBatteryWarrantyEndDate);
                            if (String.IsNullOrEmpty(warrantyInfo.batteryWED))
                            {
                                warrantyInfo.batteryWED = Util.GetFormattedDate(iBaseInfo.BaseBatteryWarrantyEndDate);
                            }
                            warrantyInfo.type = iBaseInfo.UpgradeSystemWarrantyDesc;
                            if (String.IsNullOrEmpty(warrantyInfo.type))
                            {
                                warrantyInfo.type = iBaseInfo.BaseSystemWarrantyDesc;
                            }
                        }
                        else
                        {
                            warrantyInfo.error = iBaseInfo.ErrorMsg;
                        }
                    }
                    else
                    {
                        warrantyInfo.error = "Couldn't fetch iBase info.";
                    }
                }
                else
                {
                    warrantyInfo = new WarrantyInfo();
                    warrantyInfo.statusCode = "NotConnected";
                    warrantyInfo.unableToConnect = true;
                }
            }
            catch (System.Net.WebException exc)
            {
                ErrorHandler.getInstance().Handle(exc);
                warrantyInfo = new WarrantyInfo();
                warrantyInfo.statusCode = "RequestTimeout";
                warrantyInfo.unableToConnect = true;

                return warrantyInfo;
            }
            catch (Exception exc)
            {
                ErrorHandler.getInstance().Handle(exc);
                warrantyInfo = new WarrantyInfo();
                warrantyInfo.statusCode = "RequestTimeout";
                warrantyInfo.unableToConnect = true;

                return warrantyInfo;
            }
            warrantyInfo.lastCheck = Util.GetFormattedDate(DateTime.Now);
            return warrantyInfo;
        }

        private WarrantyInfo populateWarrantyProperties(string response)
        {
            DateTime? lastDate = null;
            DateTime? currentDate = null;
            string sdf = String.Empty;
            WarrantyInfo warrantyInfo = new WarrantyInfo();
            try
            {
                XmlDocument document = new XmlDocument();
                document.XmlResolver = null;
                document.LoadXml(response);
                if ((document["wiOutputForm"] != null) && (document["wiOutputForm"]["warrantyInfo"] != null))
                {
                    bool isBattery = false;
                    foreach (XmlNode serviceInfoNode in document["wiOutputForm"]["warrantyInfo"]["serviceInfo"])
                    {
                        if (StringHelper.Equals(serviceInfoNode.Name, "sdf"))
                        {
                            if (serviceInfoNode.InnerText.Contains("BAT"))
                            {
                                isBattery = true;
                            }
                            else
                            {
                                isBattery = false;
                            }
                        }
                        else if (StringHelper.Equals(serviceInfoNode.Name, "wed"))
                        {
                            if (isBattery)
                            {
                                warrantyInfo.batteryWED = Util.GetFormattedDate(serviceInfoNode.InnerText);
                            }
                            else
                            {
                                warrantyInfo.wed = Util.GetFormattedDate(serviceInfoNode.InnerText);
                            }
                        }
                        else if (StringHelper.Equals(serviceInfoNode.Name, "sdfDesc"))
                        {
                            warrantyInfo.type = serviceInfoNode.InnerText;
                        }
                    }
                    if (document["wiOutputForm"]["warrantyInfo"]["upmaList"] != null)
                    {
                        foreach (XmlNode extServiceInfo in document["wiOutputForm"]["warrantyInfo"]["upmaList"])
                        {
                            sdf = extServiceInfo["mSDF"].InnerText;
                            if (!String.IsNullOrEmpty(sdf))
                            {
                                if (sdf.Length == 3)
                                {
                                    currentDate = Util.ConvertToDateDefaultCulture(extServiceInfo["mEndDate"].InnerText);
                                    warrantyInfo.type = extServiceInfo["mSDFDesc"].InnerText;
                                    if (lastDate != null)
                                    {
                                        if (currentDate == null || !(currentDate.Value > lastDate.Value))
                                        {
                                            continue;
                                        }
                                    }
                                    lastDate = currentDate;
                                }
                                else if (sdf.Contains("BAT"))
                                {
                                    DateTime? currentBatteryDate = Util.ConvertToDateDefaultCulture(extServiceInfo["mEndDate"].InnerText);
                                    if (warrantyInfo.batteryWED != null)
                                    {
                                        if (warrantyInfo.batteryWED == null || currentBatteryDate == null || !(currentBatteryDate.Value > Util.ConvertToDateDefaultCulture(warrantyInfo.batteryWED)))
                                        {
                                            continue;
                                        }
                                    }
                                    warrantyInfo.batteryWED = extServiceInfo["mEndDate"].InnerText;
                                }
                            }
                        }
                    }
                    if (lastDate != null)
                    {
                        warrantyInfo.wed = Util.GetFormattedDate(lastDate);
                    }
                    if (document["wiOutputForm"]["warrantyInfo"]["partInfoList"] != null)
                    {
                        foreach (XmlNode partNode in document["wiOutputForm"]["warrantyInfo"]["partInfoList"])
                        {
                            if (StringHelper.Equals(partNode["fruCat"].InnerText, "BA"))
                            {
                                warrantyInfo.batteryBarCode = partNode["barcode"].InnerText;
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                ErrorHandler.getInstance().Handle(exc);
            }
            warrantyInfo.lastCheck = Util.GetFormattedDate(DateTime.Now);

            return warrantyInfo;
        }

        public void SaveOnSettings(WarrantyInfo warranty)
        {
            try
            {
                SettingsMonitorBusiness settingsMonitor = new SettingsMonitorBusiness(new DataFactory());
                settingsMonitor.SetSettingsValue("BatteryBarCode", warranty.batteryBarCode);
                settingsMonitor.SetSettingsValue("BatteryWarrantyDate", Util.GetFormattedDate(warranty.batteryWED));
                settingsMonitor.SetSettingsValue("WarrantyWED", Util.GetFormattedDate(warranty.wed));
                settingsMonitor.SetSettingsValue("WarrantyWEDLastServerAcessDate", Util.GetFormattedDate(DateTime.Now));
                settingsMonitor.SetSettingsValue("WarrantySDFDesc", warranty.type);
            }
            catch (Exception exc)
            {
                ErrorHandler.getInstance().Handle(exc);
            }
        }
    }
}
