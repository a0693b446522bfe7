/*
 * Finds out which Windows release is running by reading the Version property of
 * Win32_OperatingSystem through WMI. The major and minor numbers of that dotted string are mapped
 * onto a small enum. OSVersion is the entry point: it calls GetVersion and keeps the answer in a
 * static field, so later reads skip the WMI query. Each detection is logged.
 */
using System.Collections.Generic;

namespace LORRILIA.Core.Windows
{
    public class Version
    {
        /// <summary>
        /// 
        /// https://docs.microsoft.com/en-us/windows/win32/sysinfo/operating-system-version
        /// 
        ///
        /// Operating system                         Version number    dwMajorVersion  dwMinorVersion  Other
        /// Windows 10																           
        /// Windows Server 2019                              10.0	                10	          0	
        /// Windows Server 2016                              10.0                     10            0	
        /// Windows 10                                       10.0                     10            0

        ///Windows 8.1																           
        ///Windows Server 2012 R2                             6.3                     6            3	
        ///Windows 8.1                                        6.3                     6            3	
        ///Windows Server 2012                                6.2                     6            2	
        ///Windows 8                                          6.2                     6            2	
        ///Windows 7														
        ///Windows Server 2008 R2                             6.1                     6            1	
        ///Windows 7                                          6.1                     6            1	
        ///Windows Server 2008                                6.0                     6            0	
        ///Windows Vista                                      6.0                     6            0	
        ///Windows Server 2003 R2                             5.2                     5            2	
        ///Windows Server 2003                                5.2                     5            2	
        ///Windows XP 64-Bit Edition                          5.2                     5            2	
        ///Windows XP	 																                
        ///Windows XP 64-Bit Edition Version 2003            5.2                     5            2	
        ///Windows XP                                         5.1                     5            1	
        ///Windows 2000 
        ///Windows 2000                                       5.0                     5            0

        /// </summary>
        public enum WinVersion
        {
            /// <summary>
            /// UNKNOWN has two jobs: it is the result for releases that are not recognised, and it
            /// marks the cache as not yet filled.
            /// </summary>
            UNKNOWN = 00,
            WIN_7 = 01,
            WIN_8 = 02,
            WIN_8dot1 = 03,
            WIN_10 = 04
        }

        /// <summary>
        /// These are compared as strings against the pieces of the split version text, not parsed
        /// as numbers.
        /// </summary>
        private const string WIN_7_OR_8_MAJOR_VERSION = "6";
        private const string WIN_7_MINOR_VERSION = "1";
        private const string WIN_8_MINOR_VERSION = "2";
        private const string WIN_8_DOT_1__MINOR_VERSION = "3";
        private const string WIN_10_MAJOR_VERSION = "10";

        private const string WMI_TABLE = "Win32_OperatingSystem";
        private const string WMI_VERSION = "Version";
        private const char DOT = '.';

        /// <summary>
        /// Static cache shared by all callers. It starts as UNKNOWN so that the first read of
        /// OSVersion fills it.
        /// </summary>
        private static WinVersion _version = WinVersion.UNKNOWN;
        public static WinVersion OSVersion
        {
            get
            {
                // Because UNKNOWN also means "not yet computed", an unrecognised system runs the
                // WMI query and logs again on every read of OSVersion.
                if (_version == WinVersion.UNKNOWN)
                    _version = GetVersion();
                return _version;
            }
        }

        private static WinVersion GetVersion()
        {
            WinVersion winVersion = WinVersion.UNKNOWN;
            // "SELECT * FROM Win32_OperatingSystem"
            WMI wmiVersion = new WMI(WMI_TABLE);
            // Asks only for the Version column. The result is a list of rows, each a dictionary
            // keyed by property name, and only the first row is read.
            List<Dictionary<string, object>> results = wmiVersion.Query(new string[] { WMI_VERSION });
            if (results.Count > 0)
            {
                object version = results[0][WMI_VERSION];
                if (version != null)
                {
                    // For example, "6.1.7601" splits into "6", "1" and "7601". The major "6" leads
                    // to the inner switch, and the minor "1" gives WIN_7.
                    string[] versionNumbers = version.ToString().Split(DOT);
                    // Any major other than "10" or "6" matches no case, so winVersion stays
                    // UNKNOWN.
                    switch (versionNumbers[0])
                    {
                        case WIN_10_MAJOR_VERSION:
                            winVersion = WinVersion.WIN_10;
                            break;
                        case WIN_7_OR_8_MAJOR_VERSION:
                            // Only minors 1, 2 and 3 are mapped. A version such as "6.0" matches
                            // no inner case and stays UNKNOWN.
                            switch (versionNumbers[1])
                            {
                                case WIN_7_MINOR_VERSION:
                                    winVersion = WinVersion.WIN_7;
                                    break;
                                case WIN_8_MINOR_VERSION:
                                    winVersion = WinVersion.WIN_8;
                                    break;
                                case WIN_8_DOT_1__MINOR_VERSION:
                                    winVersion = WinVersion.WIN_8dot1;
                                    break;
                            }
                            break;
                    }
                }
            }
            // Logs the result of every detection, including UNKNOWN.
            Logger.GetInstance().Info(string.Format("Windows version = {0}", winVersion.ToString()));
            return winVersion;
        }
    }

}
