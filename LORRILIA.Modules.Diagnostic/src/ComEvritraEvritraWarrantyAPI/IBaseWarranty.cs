// The program's client of the maker's warranty web service. It asks the URL that lorriliaUrls.xml holds under
// "WarrantyServiceURL": GET <url>?product=<product>&serial=<serial>, answered with an <IBaseInfo> XML document whose
// elements are the members of IBaseInfo (dates as xsd:date/xsd:dateTime, absent when unknown); ErrorMsg is set when
// the service knows no warranty for the serial number. Here the local stand-in stubs/WebServices answers it.
using System;
using System.IO;
using System.Net;
using System.Xml.Serialization;

using LORRILIA.Core;

namespace LORRILIA.Modules.Diagnostic.ComEvritraEvritraWarrantyAPI
{
    public class IBaseWarranty
    {
        public const string WARRANTY_URL_KEY = "WarrantyServiceURL";

        public class IBaseInfo
        {
            public string ErrorMsg { get; set; }
            public string BatteryBarcode { get; set; }
            public DateTime? BaseSystemWarrantyEndDate { get; set; }
            public DateTime? UpgradeSystemWarrantyEndDate { get; set; }
            public DateTime? BaseBatteryWarrantyEndDate { get; set; }
            public DateTime? UpgradeBatteryWarrantyEndDate { get; set; }
            public string BaseSystemWarrantyDesc { get; set; }
            public string UpgradeSystemWarrantyDesc { get; set; }
        }

        public IBaseInfo GetWarrantyInfo(string product, string serial)
        {
            string url = Util.GetUrl(WARRANTY_URL_KEY) + "?product=" + Uri.EscapeDataString(product ?? "") + "&serial=" + Uri.EscapeDataString(serial ?? "");
            using (WebClient client = new WebClient())
            using (StringReader reader = new StringReader(client.DownloadString(url)))
            {
                return (IBaseInfo)new XmlSerializer(typeof(IBaseInfo)).Deserialize(reader);
            }
        }
    }
}
