using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Management;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using Microsoft.Win32;
using WSH = IWshRuntimeLibrary;



namespace LORRILIA.Modules.Checkup.Business.SystemInfo
{
    internal class StartupPrograms
    {
        public static List<Dictionary<string, string>> GetStartupProgramsFromRegistry()
        {
            List<Dictionary<string, string>> objectList = new List<Dictionary<string, string>>();

            const string WINDOWS_CURRENT_VERSION_RUN = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
            const string WINDOWS_CURRENT_VERSION_RUN_WOW6432NODE = @"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Run";

            using (RegistryKey currentKey = Registry.LocalMachine.OpenSubKey(WINDOWS_CURRENT_VERSION_RUN))
            {
                if (currentKey != null)
                {
                    PopulateListWithRegistry(currentKey, objectList);
                }
            }

            using (RegistryKey wow6432NodeKey = Registry.LocalMachine.OpenSubKey(WINDOWS_CURRENT_VERSION_RUN_WOW6432NODE))
            {
                if (wow6432NodeKey != null)
                {
                    PopulateListWithRegistry(wow6432NodeKey, objectList);
                }
            }
            string systemUserSID = Util.GetCurrentUserSIDAsService();
            using (RegistryKey usersKey = Registry.Users.OpenSubKey(systemUserSID + @"\" + WINDOWS_CURRENT_VERSION_RUN))
            {
                if (usersKey != null)
                {
                    PopulateListWithRegistry(usersKey, objectList);
                }
            }
            using (RegistryKey usersWow6432NodeKey = Registry.Users.OpenSubKey(systemUserSID + @"\" + WINDOWS_CURRENT_VERSION_RUN_WOW6432NODE))
            {
                if (usersWow6432NodeKey != null)
                {
                    PopulateListWithRegistry(usersWow6432NodeKey, objectList);
                }
            }

            PopulateListWithFiles(objectList);


            bool isWin8 = (new MachineMonitorBusiness(new LORRILIA.Modules.Checkup.Data.DataFactory())).IsWin8();
            if (isWin8)
            {
                var arrayStartupKeys = new[]
                {
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\StartupApproved\Run",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\StartupApproved\Run32",
                    @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\StartupApproved\StartupFolder",
                };

                foreach (var startupKey in arrayStartupKeys)
                {
                    RemoveDisabledStartupPrograms(objectList, startupKey);
                }
            }

            return objectList;
        }

        private static void RemoveDisabledStartupPrograms(List<Dictionary<string, string>> objectList, string softwareKey)
        {
            using (RegistryKey startupStatus = Registry.LocalMachine.OpenSubKey(softwareKey))
            {
                RemoveDisabledStartupPrograms(objectList, startupStatus);
            }
            string systemUserSID = Util.GetCurrentUserSIDAsService();
            using (RegistryKey startupUser = Registry.Users.OpenSubKey(systemUserSID + @"\" + softwareKey))
            {
                RemoveDisabledStartupPrograms(objectList, startupUser);
            }
        }

        private static void RemoveDisabledStartupPrograms(List<Dictionary<string, string>> objectList, RegistryKey rk)
        {
            if (rk != null)
            {
                string[] names = rk.GetValueNames();
                for (int i = 0; i < names.Length; i++)
                {
                    string skName = names[i];
                    if (!String.IsNullOrEmpty(skName))
                    {
                        try
                        {
                            byte[] enabled = (byte[])rk.GetValue(skName);
                            if (enabled[0] == 0x3)
                            {
                                string name;
                                objectList.RemoveAll(x => x.TryGetValue("Name", out name) && StringHelper.Equals(name, skName));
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

        private static void PopulateListWithRegistry(RegistryKey rk, List<Dictionary<string, string>> listSoftwares)
        {
            string tm = "";
            string skName;
            Object skValue;
            FileVersionInfo fvi;

            foreach (string sk in rk.GetValueNames())
            {
                if (!String.IsNullOrEmpty(sk))
                {
                    skName = sk;
                    skValue = rk.GetValue(skName);

                    try
                    {
                        Dictionary<string, string> dict = new Dictionary<string, string>();
                        tm = tm + " \n\r" + skValue.ToString();

                        tm = skValue.ToString();
                        int d = 0;
                        for (int c = 65; c <= 90; c++)
                        {
                            if (tm.IndexOf(((char)(c)).ToString() + ":\\") > 0)
                            {
                                d = tm.IndexOf(((char)(c)).ToString() + ":\\");
                            }
                        }
                        tm = tm.Substring(d);

                        if (tm.Substring(tm.Length - 1) == "\"")
                            tm = tm.Substring(0, tm.Length - 1);

                        if (tm.Substring(0, 1) == "\"")
                            tm = tm.Substring(1, (tm.Length - 1));

                        if (tm.IndexOf("\"") > 0)
                            tm = tm.Substring(0, tm.IndexOf("\""));

                        if (tm.ToLower().IndexOf(".dll") > 0)
                            tm = tm.Substring(0, tm.ToLower().IndexOf(".dll") + 4);

                        if (tm.ToLower().IndexOf(".exe") > 0)
                            tm = tm.Substring(0, tm.ToLower().IndexOf(".exe") + 4);

                        fvi = null;
                        if (File.Exists(tm))
                        {
                            fvi = FileVersionInfo.GetVersionInfo(tm);
                        }
                        dict.Add("Name", sk);

                        if (fvi != null && !string.IsNullOrEmpty(fvi.ProductName))
                            dict.Add("Caption", fvi.ProductName);
                        else
                            dict.Add("Caption", sk);

                        dict.Add("Command", skValue.ToString());
                        dict.Add("Description", sk);
                        dict.Add("DIV", "DIV");

                        listSoftwares.Add(dict);
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.getInstance().Handle(ex);
                    }
                }
            }
        }

        private static void PopulateListWithFiles(List<Dictionary<string, string>> listSoftwares)
        {
            string[] folderPaths = new string[2];

            folderPaths[0] = Environment.GetFolderPath(Environment.SpecialFolder.Startup);

            string sCommonPathSoftware = string.Empty;

            int i = folderPaths[0].IndexOf(@"\Microsoft", StringComparison.InvariantCultureIgnoreCase);

            if (i >= 0)
            {
                folderPaths[1] = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + folderPaths[0].Substring(i);
            }

            foreach (string path in folderPaths)
            {
                if (!String.IsNullOrEmpty(path))
                {
                    try
                    {
                        string[] files = Directory.GetFiles(path);

                        foreach (string file in files)
                        {
                            string extension = Path.GetExtension(file);
                            if (extension == ".lnk")
                            {
                                Dictionary<string, string> dict = new Dictionary<string, string>();
                                var wshShell = new WSH.WshShell();
                                var wshShellItem = (WSH.IWshShortcut)wshShell.CreateShortcut(file);
                                var name = Path.GetFileNameWithoutExtension(file);
                                dict.Add("Name", Path.GetFileName(file));
                                dict.Add("Command", wshShellItem.TargetPath);
                                dict.Add("Caption", name);
                                dict.Add("Description", name);
                                dict.Add("DIV", "DIV");

                                listSoftwares.Add(dict);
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
