using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using LORRILIA.Core;
using Microsoft.Win32;

namespace LORRILIA.Modules.Snapshot.WebBrowsers
{
    /// <summary>
    /// The installed web browsers, as they register for the Start menu: SOFTWARE\Clients\StartMenuInternet\&lt;key&gt;
    /// of the machine and of the current user, whose default value is the browser's name and whose
    /// shell\open\command starts it. The version is the program file's, when the file is there.
    /// </summary>
    internal class WebBrowser
    {
        private const string START_MENU_INTERNET = @"SOFTWARE\Clients\StartMenuInternet";

        public static List<Dictionary<string, string>> GetWebBrowsers()
        {
            List<Dictionary<string, string>> browsers = new List<Dictionary<string, string>>();
            using (RegistryKey machine = Registry.LocalMachine.OpenSubKey(START_MENU_INTERNET))
            using (RegistryKey user = RegistryUtil.GetKeyInCurrentUser(START_MENU_INTERNET))
            {
                foreach (RegistryKey clients in new[] { machine, user })
                {
                    foreach (string keyName in clients == null ? new string[0] : clients.GetSubKeyNames())
                    {
                        using (RegistryKey browser = clients.OpenSubKey(keyName))
                        using (RegistryKey command = clients.OpenSubKey(keyName + @"\shell\open\command"))
                        {
                            string path = Util.GetValue(command == null ? null : command.GetValue(null)).Trim('"');
                            browsers.Add(new Dictionary<string, string>
                            {
                                { "Key", keyName },
                                { "Name", Util.GetValue(browser.GetValue(null) ?? keyName) },
                                { "Path", path },
                                { "Version", File.Exists(path) ? Util.GetValue(FileVersionInfo.GetVersionInfo(path).ProductVersion) : string.Empty }
                            });
                        }
                    }
                }
            }
            return browsers;
        }
    }
}
