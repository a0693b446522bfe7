/*
 * Checks at startup that the core library sits beside the executable and, unless a debug switch
 * turns it off, that the files and folders listed in an XML config are present. Check calls
 * LORRILIACoreExists first and calls VerifyFiles only if the core file exists. VerifyFiles reads
 * the switch through GetDebugXmlVerifyFile. It then counts names found in the parent of the base
 * directory and in that parent's App subfolder, against comma-separated lists read from
 * lorriliaConfig.xml. Exceptions inside the helpers go to TryLog, and the helper returns its
 * default result.
 */
using System;
using System.IO;
using System.Linq;
using LORRILIA.Core.Helper;
using System.Xml;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using LORRILIA.Core;

static class CheckDlls
{
    /// <summary>
    /// Returns true only when both checks pass; the else-if means file verification never runs when
    /// the core library is missing.
    /// </summary>
    public static bool Check()
    {
        var check = true;

        if (!LORRILIACoreExists())
        {
            check = false;
        }

        else if (!VerifyFiles())
        {
            check = false;
        }

        return check;
    }

    private static bool LORRILIACoreExists()
    {
        var result = false;

        try
        {
            var strDirectory = AppDomain.CurrentDomain.BaseDirectory;
            // Plain concatenation relies on BaseDirectory ending with a directory separator.
            result = File.Exists(strDirectory + "LORRILIA.Core.dll");
        }
        catch (Exception ex)
        {
            TryLog(ex);
        }

        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool VerifyFiles()
    {
        var resultUnTrusted = false;

        try
        {
            // Verification runs only for the exact value "1"; any other value skips it and counts
            // as passing.
            if (StringHelper.Equals(GetDebugXmlVerifyFile(), "1"))
            {
                // Trimming the trailing separator first makes GetDirectoryName return the parent
                // of the base directory, e.g. "C:\x\bin\" becomes "C:\x".
                var strDirectory = Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
                string fileConfigStraight = Path.Combine(strDirectory, "lorriliaConfig.xml");
                bool fileConfigExists = File.Exists(fileConfigStraight);
                // A missing config leaves the result false, so the check fails.
                if (fileConfigExists == true)
                {
                    DirectoryInfo dirNative = new DirectoryInfo(strDirectory);
                    DirectoryInfo dirApp = new DirectoryInfo(Path.Combine(strDirectory, "App"));

                    FileInfo[] filesNative = dirNative.GetFiles("*", SearchOption.TopDirectoryOnly);
                    DirectoryInfo[] foldersNative = dirNative.GetDirectories();
                    FileInfo[] filesApp = dirApp.GetFiles("*", SearchOption.TopDirectoryOnly);
                    DirectoryInfo[] foldersApp = dirApp.GetDirectories();

                    // Split keeps empty entries and does not trim spaces, so the list "a, b"
                    // expects a name " b".
                    string[] listFilesToCheckNative = GetConfigValue("FilesNativePath", fileConfigStraight).Split(',');
                    string[] listFilesToCheckApp = GetConfigValue("FilesAppPath", fileConfigStraight).Split(',');

                    int FilesFoundNative = 0;
                    int FilesFoundApp = 0;


                    FilesFoundNative += CountFiles(filesNative, listFilesToCheckNative);
                    // Directories are counted as well, so a listed name may be either a file or a
                    // folder.
                    FilesFoundNative += CountFiles(foldersNative, listFilesToCheckNative);

                    FilesFoundApp += CountFiles(filesApp, listFilesToCheckApp);
                    FilesFoundApp += CountFiles(foldersApp, listFilesToCheckApp);

                    Logger.GetInstance().Info("VerifyFiles should find " + listFilesToCheckApp.Length.ToString() + " in DirectoryApp and found: " + FilesFoundApp.ToString());
                    Logger.GetInstance().Info("VerifyFiles should find " + listFilesToCheckNative.Length.ToString() + " in DirectoryNative and found: " + FilesFoundNative.ToString());

                    // Only counts are compared. Each entry on disk matches at most once, so a name
                    // listed twice, as in "a,a" (length 2, found 1), makes the check fail.
                    resultUnTrusted = ((listFilesToCheckApp.Length == FilesFoundApp) && (listFilesToCheckNative.Length == FilesFoundNative));
                }
            }
            else
            {
                resultUnTrusted = true;
            }
        }
        catch (Exception ex)
        {
            TryLog(ex);
        }

        return resultUnTrusted;
    }

    private static string GetConfigValue(String key, string path)
    {
        String result = "";

        XmlDocument doc = new XmlDocument();
        if (File.Exists(path))
        {
            doc.Load(path);
            // A missing element throws here, and the caller's handler turns that into false.
            result = doc["config"][key].InnerText;
        }

        return result;
    }

    private static int CountFiles<T>(T[] files, String[] list) where T : FileSystemInfo
    {
        int result = 0;
        foreach (var file in files)
        {
            // The match is exact and case-sensitive.
            if (list.Contains(file.Name))
                result++;
        }
        return result;
    }

    private static String GetDebugXmlVerifyFile()
    {
        // The default "1" keeps verification on when debug.xml is absent or cannot be read.
        var result = "1";

        try
        {
            var debugPath = Path.Combine(LORRILIA.Core.PathHelper.GetLorriliaPath(), "debug.xml");

            XmlDocument doc = new XmlDocument();
            if (File.Exists(debugPath))
            {
                doc.Load(debugPath);
                result = doc["debug"]["VerifyFiles"].InnerText;
            }
        }
        catch (Exception ex)
        {
            TryLog(ex);
        }

        return result;
    }

    /// <summary>
    /// Any error raised while logging is swallowed, so a failing error handler cannot break the
    /// checks.
    /// </summary>
    public static void TryLog(Exception ex)
    {
        try
        {
            Log(ex);
        }
        catch (Exception)
        {
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void Log(Exception ex)
    {
        LORRILIA.Core.ErrorHandler.getInstance().Handle(ex);
    }
}
