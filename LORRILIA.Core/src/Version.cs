/*
 * Produces the running assembly's version as a padded "MM.mm.bbb" string and compares such strings
 * numerically. LORRILIAVersion formats the version once and caches it in a static field, and
 * IsNewerVersion compares a given string against that cached value through CompareVersion.
 */
using System;
using System.Reflection;
using System.ServiceProcess;

namespace LORRILIA.Core
{
    public class Version
    {
        #region Constants

        private const char ZERO = '0';
        private const string VERSION_FORMAT = "{0}.{1}.{2}";

        #endregion

        #region Variables

        private static string lorriliaVersion = string.Empty;

        #endregion

        #region Properties

        public static string LORRILIAVersion {
            get
            {
                if (string.IsNullOrEmpty(lorriliaVersion))
                {
                    System.Version version = Assembly.GetExecutingAssembly().GetName().Version;
                    // Major and minor are padded to two digits and build to three, so version
                    // 1.2.34 becomes "01.02.034"; the revision is dropped.
                    lorriliaVersion = string.Format(VERSION_FORMAT, 
                        version.Major.ToString().PadLeft(2, ZERO),
                        version.Minor.ToString().PadLeft(2, ZERO),
                        version.Build.ToString().PadLeft(3, ZERO));
                    Logger.GetInstance().Info("LORRILIA version detected = " + Version.lorriliaVersion);
                }

                return lorriliaVersion;
            }
        }

        #endregion

        #region Public method

        public static long CompareVersion(string version1, string version2)
        {
            long result = 0;

            // Null, empty or not-three-part inputs yield 0, the same result as equal versions.
            if (!string.IsNullOrEmpty(version1) && !string.IsNullOrEmpty(version2))
            {
                string[] version1parts = version1.Split('.');
                string[] version2parts = version2.Split('.');

                if (version1parts.Length == 3 && version2parts.Length == 3)
                {
                    // Weights major by 100000 and minor by 1000: "01.02.003" against "01.01.010"
                    // gives 0 + 1000 - 7 = 993, positive because the first argument is newer. Each
                    // part must parse as a long, or long.Parse throws FormatException.
                    result = (long.Parse(version1parts[0]) - long.Parse(version2parts[0])) * 100000 +
                        (long.Parse(version1parts[1]) - long.Parse(version2parts[1])) * 1000 +
                        (long.Parse(version1parts[2]) - long.Parse(version2parts[2]));
                }
            }

            return result;
        }

        public static bool IsNewerVersion(string version)
        {
            return CompareVersion(version, Version.LORRILIAVersion) > 0;
        }

        #endregion

    }
}
