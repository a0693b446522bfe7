/*
 * Contract for settings: write a key/value pair, check notify status, set tray icon visibility and
 * read the settings XML.
 */
using System.Xml;

namespace LORRILIA.Modules.Support.DataInterface
{
    interface ISettingsData
    {
        void SetSettingsValue(string key, string value);
        bool VerifyLORRILIANotifyStatus();
        void SetTrayIconVisibility(bool showTrayIcon);
        XmlDocument GetSettingsXml();
    }
}
