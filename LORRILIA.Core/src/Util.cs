using LORRILIA.Core.Helper.Xml;
using LORRILIA.Core.Security;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Security.Principal;

namespace LORRILIA.Core
{
    /// <summary>
    /// The older helper facade of the modules. Its paths are PathHelper's, under the names the modules use.
    /// </summary>
    public static class Util
    {
        public const string DEFAULT_TIME_STAMP = "MM/dd/yyyy HH:mm:ss";

        private static readonly string[] SIZE_UNITS = { "B", "KB", "MB", "GB", "TB", "PB" };

        #region Paths

        public static string AppDataPath { get { return PathHelper.GetCurrentUserAppDataPath(); } }

        public static string LORRILIARootPath { get { return PathHelper.GetLorriliaPath(); } }

        public static string LORRILIAAppPath { get { return PathHelper.GetLorriliaAppPath(); } }

        public static string ProgramDataEvritraPath { get { return PathHelper.GetProgramDataEvritraPath(); } }

        public static string ProgramDataLDiagPath { get { return PathHelper.GetProgramDataLdiagPath(); } }

        public static string ProgramDataLORRILIAPath { get { return PathHelper.GetProgramDataLorriliaPath(); } }

        #endregion

        #region Values and dates

        public static string GetValue(object value)
        {
            return value == null ? string.Empty : value.ToString();
        }

        public static float GetValueFloat(object value)
        {
            return value == null ? 0f : Convert.ToSingle(value, CultureInfo.InvariantCulture);
        }

        public static string GetFormattedDate(DateTime date)
        {
            return GetFormattedDate(date, DEFAULT_TIME_STAMP);
        }

        public static string GetFormattedDate(DateTime date, string format)
        {
            return date == DateTime.MinValue ? string.Empty : date.ToString(format, CultureInfo.InvariantCulture);
        }

        public static string GetFormattedDate(DateTime? date)
        {
            return date.HasValue ? GetFormattedDate(date.Value) : string.Empty;
        }

        public static string GetFormattedDate(string date)
        {
            return GetFormattedDate(ConvertToDateDefaultCulture(date));
        }

        /// <summary>
        /// Reads a date written by GetFormattedDate, or in the en-US, invariant or current culture; null when it is none of them.
        /// </summary>
        public static DateTime? ConvertToDateDefaultCulture(string date)
        {
            DateTime result;
            if (string.IsNullOrEmpty(date))
            {
                return null;
            }
            if (DateTime.TryParseExact(date, DEFAULT_TIME_STAMP, CultureInfo.InvariantCulture, DateTimeStyles.None, out result)
                || DateTime.TryParse(date, new CultureInfo("en-US"), DateTimeStyles.None, out result)
                || DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.None, out result)
                || DateTime.TryParse(date, CultureInfo.CurrentCulture, DateTimeStyles.None, out result))
            {
                return result;
            }
            return null;
        }

        public static string ConvertBytesToAppropriateUnit(decimal bytes)
        {
            int unit = 0;
            while (Math.Abs(bytes) >= 1024 && unit < SIZE_UNITS.Length - 1)
            {
                bytes /= 1024;
                unit++;
            }
            return string.Format(CultureInfo.InvariantCulture, "{0:0.##} {1}", bytes, SIZE_UNITS[unit]);
        }

        public static string ConvertBytesToAppropriateUnit(string bytes)
        {
            decimal value;
            return decimal.TryParse(bytes, NumberStyles.Number, CultureInfo.InvariantCulture, out value)
                ? ConvertBytesToAppropriateUnit(value) : bytes;
        }

        public static int DefineCloserInteger(int value, List<int> values)
        {
            return values.OrderBy(candidate => Math.Abs(candidate - value)).First();
        }

        public static string GetUrl(string key)
        {
            return new LorriliaUrls().GetValue(key);
        }

        #endregion

        #region User

        public static string GetCurrentUserSIDAsService()
        {
            return UserHelper.GetCurrentUserSIDAsService();
        }

        public static string GetUsersGroupName()
        {
            return UserHelper.GetUsersGroupName();
        }

        public static uint GetCurrentUserSessionID()
        {
            return (uint)Process.GetCurrentProcess().SessionId;
        }

        public static bool IsUserAdministrator()
        {
            return new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
        }

        #endregion

        #region WMI and processes

        public static ManagementObjectCollection GetDriverInformationById(string deviceId)
        {
            string escapedId = deviceId.Replace("\\", "\\\\").Replace("'", "\\'");
            string query = string.Format("SELECT * FROM Win32_PnPSignedDriver WHERE DeviceId = '{0}'", escapedId);
            return ErrorHandler.getInstance().TryExecute(() => new ManagementObjectSearcher(@"root\CIMV2", query).Get());
        }

        public static void RunApplication(string application, string arguments, bool hidden)
        {
            StartApplication(application, arguments, hidden);
        }

        public static void RunApplicationAndWaitForExit(string application, string arguments, bool hidden)
        {
            using (Process process = StartApplication(application, arguments, hidden))
            {
                process.WaitForExit();
            }
        }

        public static int RunApplicationReturnCode(string application, string arguments, bool hidden)
        {
            using (Process process = StartApplication(application, arguments, hidden))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static Process StartApplication(string application, string arguments, bool hidden)
        {
            var startInfo = new ProcessStartInfo(application, arguments ?? string.Empty)
            {
                CreateNoWindow = hidden,
                WindowStyle = hidden ? ProcessWindowStyle.Hidden : ProcessWindowStyle.Normal
            };
            return Process.Start(startInfo);
        }

        #endregion
    }
}
