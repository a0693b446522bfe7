/*
 * Reads Windows Update and tvsu state from the registry into SoftwareUpdatesInfo.
 * GetWindowsUpdateInformation creates the entity, and GetTVSUInformation fills the tvsu fields of
 * the object it receives, so it needs the instance from the first call. Dates are stored as text
 * from Util.GetFormattedDate, which the business layer parses back with a fixed format. Flags are
 * stored as the strings true and false.
 */
using System;
using System.IO;
using System.Management;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Core.Security;
using LORRILIA.Modules.SystemInformation.Entity;
using Microsoft.Win32;

namespace LORRILIA.Modules.SystemInformation.Data
{
    internal class SoftwareUpdateData : Data, ISoftwareUpdateData
    {
        private const string WIN_UPDATE_KEY_WINDOWS_REGISTRY = @"Software\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\";
        private const string WIN_UPDATE_LAST_DATE_KEY_WINDOWS_REGISTRY = @"Software\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\Results\Install\";
        private const string TVSU_KEY_WINDOWS_REGISTRY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\tvsu.exe\";
        private const string TVSU_KEY_WINDOWS_REGISTRY_WOW6432NODE = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\App Paths\tvsu.exe\";
        private const string PATH_PRE_LOAD_TVSU = @"C:\swtools\readyapps\tvsu\";
        #region New TVSU
        private const string KEY_EVRITRA_SYSTEM_UPDATE = @"Software\Evritra\System Update\";
        private const string KEY_EVRITRA_SYSTEM_UPDATE_WOW = @"SOFTWARE\Wow6432Node\Evritra\System Update";
        #endregion

        public SoftwareUpdatesInfo GetWindowsUpdateInformation()
        {
            SoftwareUpdatesInfo softwareUpdateInfo = new SoftwareUpdatesInfo();


            using (RegistryKey key = RegistryClass.GetRegistry(WIN_UPDATE_KEY_WINDOWS_REGISTRY))
            {

                // A missing key or AUOptions value is reported as status 0 with no automatic
                // download. The date is still filled but without local-time conversion, and
                // PreLoad is left unset in this branch.
                if (key == null || key.GetValue("AUOptions") == null)
                {
                    softwareUpdateInfo.winIDStatus = "0";
                    softwareUpdateInfo.winAutoDownloadUpdates = "false";
                    softwareUpdateInfo.winDtLastUpdate = Util.GetFormattedDate(GetWindowsLastUpdate());
                }
                else
                {
                    softwareUpdateInfo.winIDStatus = key.GetValue("AUOptions").ToString();
                    // Only an AUOptions value of 4 counts as automatic download; any other value
                    // is kept as text in winIDStatus for the alert logic.
                    switch (softwareUpdateInfo.winIDStatus)
                    {
                        case "4":
                            softwareUpdateInfo.winAutoDownloadUpdates = "true";
                            break;

                        default:
                            softwareUpdateInfo.winAutoDownloadUpdates = "false";
                            break;
                    }




                    softwareUpdateInfo.PreLoad = this.GetPathPreloadTVSU();

                    var dtLastUpdate = GetWindowsLastUpdate();

                    // When GetFormattedDate yields empty text for the value, the date stays empty;
                    // otherwise ToLocalTime runs first, which treats an Unspecified or Utc value
                    // as UTC.
                    if (String.IsNullOrEmpty(Util.GetFormattedDate(dtLastUpdate)))
                    {
                        softwareUpdateInfo.winDtLastUpdate = string.Empty;
                    }
                    else
                    {
                        softwareUpdateInfo.winDtLastUpdate = Util.GetFormattedDate(dtLastUpdate.ToLocalTime());
                    }


                }
            }
            return (softwareUpdateInfo);
        }

        public SoftwareUpdatesInfo GetTVSUInformation(SoftwareUpdatesInfo softwareUpdateInfo)
        {
            DateTime? dtLastUpdate;
            string mostUpToDateSystemUpdateAppFilePath = this.PathTVSU();
            

            // Not installed means either no tvsu.exe path or no settings key in the native or
            // Wow6432Node location; both cases blank the date and app path.
            using (RegistryKey key = (RegistryClass.GetRegistry(KEY_EVRITRA_SYSTEM_UPDATE) ?? RegistryClass.GetRegistry(KEY_EVRITRA_SYSTEM_UPDATE_WOW)))
                {
                    if (string.IsNullOrEmpty(mostUpToDateSystemUpdateAppFilePath) || key == null)
                    {
                        softwareUpdateInfo.tvsuInstalled = "false";
                        softwareUpdateInfo.tvsuDtLastUpdate = string.Empty;
                        softwareUpdateInfo.tvsuApp = string.Empty;
                    }
                    else
                    {
                        softwareUpdateInfo.tvsuInstalled = "true";
                        if (Util.GetValue(key.GetValue(@"LastCheckForUpdatesDateTime")) != "")
                        {
                            string strUltimoBoot = Util.GetValue(key.GetValue("LastCheckForUpdatesDateTime"));
                            if (strUltimoBoot != null)
                            {
                                // Dots become colons before Convert.ToDateTime, which parses with
                                // the current culture, so a time written as 10.15.30 reads as
                                // 10:15:30; text it cannot parse throws to the caller.
                                strUltimoBoot = strUltimoBoot.Replace(".", ":");
                                dtLastUpdate = Convert.ToDateTime(strUltimoBoot);
                                softwareUpdateInfo.tvsuDtLastUpdate = Util.GetFormattedDate(dtLastUpdate);     
                            }
                            
                        }
                        else
                        {
                            softwareUpdateInfo.tvsuDtLastUpdate = string.Empty;   
                        }

                        softwareUpdateInfo.tvsuApp = mostUpToDateSystemUpdateAppFilePath;
                    }


                }
            return softwareUpdateInfo;
        }

        /// <summary>
        /// Returns DateTime.MinValue when the results key, its LastSuccessTime value or the
        /// conversion is missing; GetWindowsUpdateInformation then uses GetFormattedDate to decide
        /// whether a date exists.
        /// </summary>
        public DateTime GetWindowsLastUpdate()
        {
            DateTime lastUpdate = DateTime.MinValue;
            using (RegistryKey key = RegistryClass.GetRegistry(WIN_UPDATE_LAST_DATE_KEY_WINDOWS_REGISTRY))
            {

                if (key != null)
                {
                    object lastSuccessTime = key.GetValue("LastSuccessTime");
                    if (lastSuccessTime != null)
                    {
                        lastUpdate = Util.ConvertToDateDefaultCulture(lastSuccessTime.ToString()) ?? DateTime.MinValue;
                    }
                }
            }
            return lastUpdate;
        }

        /// <summary>
        /// Reports whether the preload folder exists as the text True or False, stored in PreLoad.
        /// </summary>
        private string GetPathPreloadTVSU()
        {
            if (Directory.Exists(PATH_PRE_LOAD_TVSU))
            {
                return "True";
            }

            return "False";
        }

        /// <summary>
        /// Returns the Path value of the tvsu.exe App Paths key, checking the Wow6432Node key only
        /// when the native key is absent; an empty result makes GetTVSUInformation report tvsu as
        /// not installed.
        /// </summary>
        private string PathTVSU()
        {
            string result = "";
            using (RegistryKey key = RegistryClass.GetRegistry(TVSU_KEY_WINDOWS_REGISTRY))
            {
                if (key != null)
                {
                    result = Util.GetValue(key.GetValue("Path"));
                }
                else
                {
                    using (RegistryKey k = RegistryClass.GetRegistry(TVSU_KEY_WINDOWS_REGISTRY_WOW6432NODE))
                    {
                        if (k != null)
                        {
                            result = Util.GetValue(k.GetValue("Path"));
                        }
                    }
                }
            }

            return result;
        }


    }
}
