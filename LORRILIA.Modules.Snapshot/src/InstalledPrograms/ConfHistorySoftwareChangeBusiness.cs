using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using LORRILIA.Core;
using Microsoft.Win32;

namespace LORRILIA.Modules.Snapshot.InstalledPrograms
{
    // From LORRILIA.Modules.Checkup/src/Business/ConfHistorySoftwareChangeBusiness.cs: its reader of the installed
    // programs (GetCurrentSoftwareFromRegistry and the methods it calls), without the software-change history.
    internal class ConfHistorySoftwareChangeBusiness
    {
        /// <summary>
        /// Pega a lista de softwares do registro do windows.
        /// </summary>
        public static List<SoftwareChange> GetCurrentSoftwareFromRegistry()
        {
            var softwareKeys = new[] {
            @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall",
            @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall"
            };

            List<SoftwareChange> listSoftwares = new List<SoftwareChange>();

            foreach (string keyName in softwareKeys)
            {
                using (RegistryKey baseKey = Registry.LocalMachine.OpenSubKey(keyName))
                {
                    if (baseKey != null)
                    {
                        PopulateListWithRegistry(baseKey, listSoftwares);
                    }
                }
            }

            string usersid = Core.Util.GetCurrentUserSIDAsService();

            foreach (string keyName in softwareKeys)
            {
                using (RegistryKey baseKey = Registry.Users.OpenSubKey(usersid + @"\" + keyName))
                {
                    if (baseKey != null)
                    {
                        PopulateListWithRegistry(baseKey, listSoftwares);
                    }
                }
            }

            return listSoftwares;
        }

        private static bool TestRegistryKey(RegistryKey key)
        {
            
            if (key.GetValue("DisplayName") != null &&
                ( key.GetValue("SystemComponent") == null || Convert.ToInt32(key.GetValue("SystemComponent")) != 1 ) &&
                key.GetValue("ReleaseType") == null &&
                key.GetValue("ParentKeyName") == null &&
                ( key.GetValue("UninstallString") != null || key.GetValue("NoRemove") != null ) )
            {
                return true;
            }
            return false;
        }

        private static bool CheckSwVisibility(RegistryKey key)
        {
            bool check = false;
            try
            {
                check = key.GetValue("DisplayName") != null &&
                        key.GetValue("ReleaseType" ) == null &&
                        key.GetValue("ParentDisplayName") == null;
                        
                    
            }
            catch(Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
            return check;
        }

        private static void PopulateListWithRegistry (RegistryKey rk, List<SoftwareChange> listSoftwares)
        {
            foreach (string skName in rk.GetSubKeyNames())
            {
                using (RegistryKey sk = rk.OpenSubKey(skName))
                {
                    try
                    {
                        SoftwareChange objSw = new SoftwareChange();

                        if (TestRegistryKey(sk))
                        {
                            if (!listSoftwares.Any(s => s.Name == sk.GetValue("DisplayName").ToString()))
                            {
                                objSw.Description = objSw.Caption = objSw.Name = sk.GetValue("DisplayName").ToString();
                                if (!CheckSwVisibility(sk))
                                {
                                    continue;
                                }

                                if (sk.GetValue("InstallDate") != null)
                                {
                                    // The install date may not be valid, so we should check the format to make sure
                                    string date = sk.GetValue("InstallDate").ToString();
                                    if (System.Text.RegularExpressions.Regex.IsMatch(date, @"^\d{8}$"))
                                    {
                                        // The install date is sometimes stored in a format other than MM/dd/yyyy
                                        objSw.InstallDate = DateTime.ParseExact(date, "yyyyMMdd", new CultureInfo("en-US")).ToString("dd/MM/yyyy");
                                    }
                                }

                                if (sk.GetValue("Comments") != null)
                                {
                                    objSw.Description = sk.GetValue("Comments").ToString();
                                }

                                if (sk.GetValue("DisplayVersion") != null)
                                {
                                    objSw.Version = sk.GetValue("DisplayVersion").ToString();
                                }

                                if (sk.GetValue("Publisher") != null)
                                {
                                    objSw.Publisher = sk.GetValue("Publisher").ToString();
                                }

                                objSw.IdentifyingNumber = skName;

                                listSoftwares.Add(objSw);
                            }
                        }

                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.getInstance().Handle(ex);
                    }
                }
            }
        }
    }
}
