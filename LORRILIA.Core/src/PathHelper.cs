/*
 * Resolves the file-system locations the application uses. These are its install folder, folders
 * under the shared program-data and per-user application-data directories, a temporary self-update
 * folder, and executables found through PATH and PATHEXT. The install folder comes from an App
 * Paths registry entry, or else from the parent of the running assembly's folder. The per-user
 * data folder is read from the Shell Folders values in the registry hive of the SID that
 * UserHelper returns, not from this process's own environment. Composite paths are built by
 * chaining these getters with Path.Combine.
 */
namespace LORRILIA.Core
{
    using System;
    using System.IO;
    using System.Reflection;

    using LORRILIA.Core.Security;
    using LORRILIA.Core.Windows.Registry;

    using Microsoft.Win32;

    public static class PathHelper
    {
        private const string EVRITRA_FOLDER_NAME = "Evritra";
        private const string LORRILIA_FOLDER_NAME = "LORRILIA";
        private const string LDIAG_FOLDER_NAME = "ldiag";

        private const string PATH_DELIMITER = "\\";

        private const string ENVIRONMENT_PATH = "PATH";
        private const string ENVIRONMENT_PATHEXT = "PATHEXT";

        private const string APPDATA_REG_PATH = @"Software\Microsoft\Windows\CurrentVersion\Explorer\Shell Folders";
        private const string APPDATA_REG_VALUE_NAME = "AppData";

        private const string FILE_LORRILIA_STATUS = "lorriliaStatus.xml";

        public const string LORRILIA_APP = "App";

        public static string GetLorriliaPath()
        {
            string lorriliaPath;
            try
            {
                lorriliaPath = GenericKey<Key>.LocalMachine.Software.Microsoft.Windows.CurrentVersion.AppPaths.LorriliaExe.Path;
            }
            catch (Exception ex)
            {
                lorriliaPath = "";
                Logger.GetInstance().Warn("Unable to read LORRILIA's location from the registry. Falling back to reflection.\n", ex);
            }

            // A registry value naming a folder that does not exist is discarded as well.
            if (string.IsNullOrEmpty(lorriliaPath) || !Directory.Exists(lorriliaPath))
            {
                // Example: with the assembly at C:\X\App\core.dll, its folder is C:\X\App and the
                // parent is C:\X. GetLorriliaAppPath then appends "App" to get back C:\X\App.
                string appExePath = Assembly.GetExecutingAssembly().Location;
                var appLocation = Path.GetDirectoryName(appExePath);
                lorriliaPath = new DirectoryInfo(appLocation).Parent.FullName;
            }

            return lorriliaPath;
        }

        public static string GetLorriliaAppPath()
        {
            return Path.Combine(GetLorriliaPath(), LORRILIA_APP);
        }

        public static string GetProgramDataEvritraPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), EVRITRA_FOLDER_NAME);
        }

        public static string GetProgramDataLdiagPath()
        {
            return Path.Combine(GetProgramDataEvritraPath(), LDIAG_FOLDER_NAME);
        }

        public static string GetProgramDataLorriliaPath()
        {
            return Path.Combine(GetProgramDataEvritraPath(), LORRILIA_FOLDER_NAME);
        }

        public static string GetCurrentUserAppDataEvritraPath()
        {
            return Path.Combine(GetCurrentUserAppDataPath(), EVRITRA_FOLDER_NAME);
        }

        public static string GetCurrentUserAppDataLorriliaPath()
        {
            return Path.Combine(GetCurrentUserAppDataEvritraPath(), LORRILIA_FOLDER_NAME);
        }

        /// <summary>
        /// Returns an empty string when the SID is empty, the key is missing or the AppData value
        /// is absent. Path.Combine then turns the dependent getters' results into relative paths.
        /// </summary>
        public static string GetCurrentUserAppDataPath()
        {
            string appDataPath = string.Empty;
            string sid = UserHelper.GetCurrentUserSIDAsService();
            if (!string.IsNullOrEmpty(sid))
            {
                // Opens a key such as "<SID>\Software\...\Shell Folders" under HKEY_USERS
                // read-only. The using block disposes it, and a null result means the hive or key
                // is not present.
                using (RegistryKey regKey = Registry.Users.OpenSubKey(sid + PATH_DELIMITER + APPDATA_REG_PATH))
                {
                    if (regKey != null)
                    {
                        object value = regKey.GetValue(APPDATA_REG_VALUE_NAME);
                        if (value != null)
                        {
                            appDataPath = value.ToString();
                        }
                    }
                }
            }
            return appDataPath;
        }

        public static string GetSelfUpdateTempPath()
        {
            // Path.GetTempPath reflects the temp directory of the calling process, so the result
            // depends on which account runs it.
            return Path.Combine(Path.GetTempPath(), LORRILIA_FOLDER_NAME);
        }

        public static string GetLorriliaStatusPath()
        {
            return Path.Combine(GetProgramDataLorriliaPath(), FILE_LORRILIA_STATUS);
        }

        /// <summary>
        /// Returns the first PATH directory, in PATH order, that contains the file as given or with
        /// a PATHEXT extension appended; the exact name is checked before the extensions in each
        /// directory. Example: file "tool" with PATH "C:\A;C:\B" checks C:\A\tool, then
        /// C:\A\tool.COM and so on, before moving on to C:\B. An empty string means nothing
        /// matched.
        /// </summary>
        public static string ExpandFilePath(string file)
        {
            string resultedPath = "";
            string envPath = Environment.GetEnvironmentVariable(ENVIRONMENT_PATH);
            if (!string.IsNullOrEmpty(envPath))
            {
                // An empty entry, as from ";;", gives Path.Combine("", file), which is just the
                // file name relative to the current directory.
                string[] paths = envPath.Split(';');
                if (paths != null && paths.Length > 0)
                {
                    foreach (string path in paths)
                    {
                        string newFile = Path.Combine(path, file);
                        if (File.Exists(newFile))
                        {
                            resultedPath = newFile;
                            break;
                        }
                        else
                        {
                            string newFilePathExt = ExpandFilePathExt(newFile);
                            if (!string.IsNullOrEmpty(newFilePathExt) && File.Exists(newFilePathExt))
                            {
                                resultedPath = newFilePathExt;
                                break;
                            }
                        }
                    }
                }
            }
            return resultedPath;
        }

        public static string ExpandFilePathExt(string filePath)
        {
            string resultedPath = "";
            string envPathExt = Environment.GetEnvironmentVariable(ENVIRONMENT_PATHEXT);
            // This default list is used only when PATHEXT is unset or empty. Otherwise its entries
            // are tried in the order they appear.
            string[] pathExts = { ".COM", ".EXE", ".BAT", ".CMD" };
            if (!string.IsNullOrEmpty(envPathExt))
            {
                pathExts = envPathExt.Split(';');
            }

            if (pathExts != null && pathExts.Length > 0)
            {
                foreach (string ext in pathExts)
                {
                    // Extensions are appended, not substituted: "C:\A\tool" becomes
                    // "C:\A\tool.EXE", and "tool.txt" would become "tool.txt.EXE".
                    string newFilePath = filePath + ext;
                    if (File.Exists(newFilePath))
                    {
                        resultedPath = newFilePath;
                        break;
                    }
                }
            }
            return resultedPath;
        }
    }
}
