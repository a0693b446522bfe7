/*
 * Declares reading settings as XML, setting one key/value pair, checking the LORRILIANotify status
 * and setting tray icon visibility.
 */
using System.Xml;

namespace LORRILIA.Modules.Checkup.DataInterface
{
    interface ISettingsData
    {
        XmlDocument GetSettingsXml();
        void SetSettingsValue(string key, string value);
        bool VerifyLORRILIANotifyStatus();
        void SetTrayIconVisibility(bool showTrayIcon);
    }
}
