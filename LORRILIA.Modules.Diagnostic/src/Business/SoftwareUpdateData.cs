/*
 * Collects software update status from the Windows registry into a SoftwareUpdatesInfo: the
 * Windows automatic-update option and last successful install time, then the update tool's install
 * path, last check time and preload folder. GetWindowsUpdateInformation creates the object, while
 * GetTVSUInformation adds fields to an instance it is given, so it can extend the object the first
 * method returns. Registry access goes through RegistryClass.GetRegistry, with a Wow6432Node path
 * tried when the native one returns null. Missing keys or values map to default strings such as
 * "0", "false" or empty.
 */
using System;
using Microsoft.Win32;
using LORRILIA.Core;
using LORRILIA.Core.Security;
using LORRILIA.Modules.Diagnostic.Entity;
using System.IO;

namespace LORRILIA.Modules.Diagnostic.Business
{
    class SoftwareUpdateData : Data, ISoftwareUpdateData
    {
        #region Declaration

        /// <summary>
        /// Win Update registry
        /// </summary>
        private const string WIN_UPDATE_KEY_WINDOWS_REGISTRY = @"Software\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\";
        /// <summary>
        /// WinUpdate LastUpdateRegister
        /// </summary>
        private const string WIN_UPDATE_LAST_DATE_KEY_WINDOWS_REGISTRY = @"Software\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\Results\Install\";

        /// <summary>
        /// TVSU registry
        /// </summary>
        private const string TVSU_KEY_WINDOWS_REGISTRY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\tvsu.exe\";
        /// <summary>
        /// TVSU registry for windows in 64bits
        /// </summary>
        private const string TVSU_KEY_WINDOWS_REGISTRY_WOW6432NODE = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\App Paths\tvsu.exe\";
        /// <summary>
        /// Path pre-load TVSU
        /// </summary>
        private const string PATH_PRE_LOAD_TVSU = @"C:\swtools\readyapps\tvsu\";
        /// <summary>
        /// path registry TVSU
        /// </summary>
        private const string KEY_EVRITRA_SYSTEM_UPDATE = @"Software\Evritra\System Update\";
        /// <summary>
        /// path registry TVSU then wow
        /// </summary>
        private const string KEY_EVRITRA_SYSTEM_UPDATE_WOW = @"SOFTWARE\Wow6432Node\Evritra\System Update";
        #endregion

        public SoftwareUpdatesInfo GetWindowsUpdateInformation()
        {
            
            SoftwareUpdatesInfo softwareUpdateInfo = new SoftwareUpdatesInfo();
            using (RegistryKey key = RegistryClass.GetRegistry(WIN_UPDATE_KEY_WINDOWS_REGISTRY))
            {
                // With no key or no AUOptions value, status defaults to "0" and auto-download to
                // "false". PreLoad is left unset on this path, and the date is formatted as
                // returned, with no local-time conversion.
                if (key == null || key.GetValue("AUOptions") == null)
                {
                    softwareUpdateInfo.winIDStatus = "0";
                    softwareUpdateInfo.winAutoDownloadUpdates = "false";
                    softwareUpdateInfo.winDtLastUpdate = Util.GetFormattedDate(GetWindowsLastUpdate());
                }
                else
                {
                    softwareUpdateInfo.winIDStatus = key.GetValue("AUOptions").ToString();
                    // Only the option value "4" counts as automatic download. Any other value,
                    // such as "2" or "3", gives "false".
                    switch (softwareUpdateInfo.winIDStatus)
                    {
                        case "4":
                            softwareUpdateInfo.winAutoDownloadUpdates = "true";
                            break;

                        default:
                            softwareUpdateInfo.winAutoDownloadUpdates = "false";
                            break;
                    }
                    softwareUpdateInfo.PreLoad = GetPathPreloadTVSU();
                    DateTime date = this.GetWindowsLastUpdate();
                    // The unconverted date is formatted only to test for an empty result. If it is
                    // not empty, the date is converted to local time before it is formatted again.
                    if (string.IsNullOrEmpty(Util.GetFormattedDate(date)))
                        softwareUpdateInfo.winDtLastUpdate = string.Empty;
                    else
                        softwareUpdateInfo.winDtLastUpdate = Util.GetFormattedDate(date.ToLocalTime());
                }
            }
            

            return softwareUpdateInfo;
        }

        public SoftwareUpdatesInfo GetTVSUInformation(SoftwareUpdatesInfo softwareUpdateInfo)
        {
            // An empty path here later marks the tool as not installed, whatever the settings key
            // holds.
            string path = PathTVSU();

            // The native settings key is tried first. The Wow6432Node key is opened only if the
            // first lookup returns null.
            using (RegistryKey key = RegistryClass.GetRegistry(KEY_EVRITRA_SYSTEM_UPDATE) ?? RegistryClass.GetRegistry(KEY_EVRITRA_SYSTEM_UPDATE_WOW))
            {
                // Either a missing install path or a missing settings key is treated as not
                // installed, and the date and app fields are cleared.
                if (String.IsNullOrEmpty(path) || key == null)
                {
                    softwareUpdateInfo.tvsuInstalled = "false";
                    softwareUpdateInfo.tvsuDtLastUpdate = string.Empty;
                    softwareUpdateInfo.tvsuApp = string.Empty;
                }
                else
                {
                    softwareUpdateInfo.tvsuInstalled = "true";
                    if (Util.GetValue(key.GetValue("LastCheckForUpdatesDateTime")) != "")
                    {
                        var tvsuDtLastUpdate = Util.GetValue(key.GetValue("LastCheckForUpdatesDateTime"));
                        if (tvsuDtLastUpdate != null)
                        {
                            // Every dot becomes a colon before parsing. For example, a time stored
                            // as 10.30.15 becomes 10:30:15 for Convert.ToDateTime, which parses
                            // with the current culture.
                            tvsuDtLastUpdate = tvsuDtLastUpdate.Replace(".", ":");
                            DateTime date = Convert.ToDateTime(tvsuDtLastUpdate);
                            
                            softwareUpdateInfo.tvsuDtLastUpdate = Util.GetFormattedDate(date);
                        }
                    }
                    else
                        softwareUpdateInfo.tvsuDtLastUpdate = string.Empty;
                    softwareUpdateInfo.tvsuApp = path;
                }
            }
            

            return softwareUpdateInfo;
        }

        public DateTime GetWindowsLastUpdate()
        {
            // DateTime.MinValue is returned when the key or the LastSuccessTime value is missing,
            // or when ConvertToDateDefaultCulture returns null.
            DateTime lastDateReg = DateTime.MinValue;
            using (RegistryKey key = RegistryClass.GetRegistry(WIN_UPDATE_LAST_DATE_KEY_WINDOWS_REGISTRY))
            {
                if (key != null && key.GetValue("LastSuccessTime") != null)
                {
                    lastDateReg = Util.ConvertToDateDefaultCulture(key.GetValue("LastSuccessTime").ToString()) ?? DateTime.MinValue;
                }
            }
            return lastDateReg;
        }

        /// <summary>
        /// Get path preload TVSU
        /// </summary>
        /// <returns>string</returns>
        private string GetPathPreloadTVSU()
        {
            // The answer is the string "True" or "False", based only on whether the preload folder
            // exists.
            if (Directory.Exists(PATH_PRE_LOAD_TVSU))
                return "True";
            else return "False";
        }

        /// <summary>
        /// Get path TVSU
        /// </summary>
        /// <returns>string</returns>
        private string PathTVSU()
        {
            string path = "";

            // The Wow6432Node App Paths key is consulted only when the native key is missing, not
            // when the native key exists but lacks a Path value.
            using (RegistryKey key = RegistryClass.GetRegistry(TVSU_KEY_WINDOWS_REGISTRY))
            {
                if (key != null)
                {
                    path = Util.GetValue(key.GetValue("Path"));
                }
                else
                {
                    //Get path for win 64bits
                    using (RegistryKey key64 = RegistryClass.GetRegistry(TVSU_KEY_WINDOWS_REGISTRY_WOW6432NODE))
                    {
                        if (key64 != null)
                        {
                            path = Util.GetValue(key64.GetValue("Path"));
                        }
                    }
                }
            }
            
            // This stays an empty string when neither key exists.
            return path;
        }
    }
}
