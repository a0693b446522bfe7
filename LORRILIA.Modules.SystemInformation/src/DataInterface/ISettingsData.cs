using System.Xml;

namespace LORRILIA.Modules.SystemInformation.DataInterface
{
    internal interface ISettingsData
    {
        XmlDocument GetSettingsXml();

        void SetSettingsValue(string key, string value);

        bool VerifyLORRILIANotifyStatus();

        void SetTrayIconVisibility(bool showTrayIcon);
    }
}
