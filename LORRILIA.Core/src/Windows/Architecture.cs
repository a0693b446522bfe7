/*
 * Reports whether Windows is 32- or 64-bit by reading OSArchitecture from the
 * Win32_OperatingSystem WMI class. WinArchitecture runs the query on first read, caches the enum
 * in a static field and logs the outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LORRILIA.Core.Windows
{
    public class Architecture
    {
        #region Enums

        public enum OsArchitecture
        {
            UNKNOWN,
            X86,
            X64
        }

        #endregion

        #region Constants

        private const string WMI_TABLE = "Win32_OperatingSystem";
        private const string WMI_ARCHITECTURE = "OSArchitecture";
        private const string X86 = "32";
        private const string X64 = "64";

        #endregion

        #region Variables

        private static OsArchitecture architecture;

        #endregion

        #region Properties

        public static OsArchitecture WinArchitecture
        {
            get
            {
                // UNKNOWN is the field's default and so marks a value not yet queried; a query
                // that still returns UNKNOWN is not kept, and the next read queries again.
                if (architecture == OsArchitecture.UNKNOWN)
                {
                    architecture = GetArchitecture();
                    Logger.GetInstance().Info("Windows architecture = " + architecture.ToString());
                }               
                return architecture;
            }
        }

        #endregion

        #region Helper method

        private static OsArchitecture GetArchitecture()
        {
            OsArchitecture osArchitecture = OsArchitecture.UNKNOWN;
            WMI wmi = new WMI(WMI_TABLE);
            List<Dictionary<string, object>> result = wmi.Query(new[] { WMI_ARCHITECTURE });
            if (result.Count > 0)
            {
                // Only the first row of the query result is read.
                object value = result[0][WMI_ARCHITECTURE];
                if (value != null)
                {
                    string architecture = value.ToString();
                    // "64" is tested before "32", so a value such as "64-bit" maps to X64 and
                    // "32-bit" to X86; a value containing neither stays UNKNOWN.
                    if (architecture.Contains(X64))
                    {
                        osArchitecture = OsArchitecture.X64;
                    }
                    else if (architecture.Contains(X86))
                    {
                        osArchitecture = OsArchitecture.X86;
                    }
                }
            }
            
            return osArchitecture;
        }

        #endregion


    }
}
