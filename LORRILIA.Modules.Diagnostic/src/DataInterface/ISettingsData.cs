/*
 * Settings access. It reads the settings XML, writes single key/value pairs, checks the notify
 * status and sets whether the tray icon is shown.
 */
using System.Xml;

namespace LORRILIA.Modules.Diagnostic.DataInterface
{
    internal interface ISettingsData
    {
        XmlDocument GetSettingsXml();

        void SetSettingsValue(string key, string value);

        bool VerifyLORRILIANotifyStatus();

        void SetTrayIconVisibility(bool showTrayIcon);
    }
}
