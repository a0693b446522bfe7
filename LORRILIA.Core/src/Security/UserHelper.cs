using LORRILIA.Core.Windows;
using System.Collections.Generic;
using System.Security.Principal;

namespace LORRILIA.Core.Security
{
    public static class UserHelper
    {
        /// <summary>
        /// The SID of the user logged on to the machine, as a service running as SYSTEM finds it:
        /// the interactive user of Win32_ComputerSystem, then that account's SID. Empty when nobody is logged on.
        /// </summary>
        public static string GetCurrentUserSIDAsService()
        {
            List<Dictionary<string, object>> computer = new WMI("Win32_ComputerSystem").Query(new[] { "UserName" });
            string userName = computer.Count > 0 ? computer[0]["UserName"] as string : null;
            if (string.IsNullOrEmpty(userName))
            {
                return string.Empty;
            }

            string[] domainAndName = userName.Split('\\');
            string condition = string.Format("Domain = '{0}' AND Name = '{1}'", domainAndName[0].Replace("'", "\\'"), domainAndName[domainAndName.Length - 1].Replace("'", "\\'"));
            List<Dictionary<string, object>> accounts = new WMI("Win32_UserAccount").Query(new[] { "SID" }, condition);
            return accounts.Count > 0 ? accounts[0]["SID"] as string : string.Empty;
        }

        /// <summary>
        /// The local name of the built-in Users group.
        /// </summary>
        public static string GetUsersGroupName()
        {
            return new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null).Translate(typeof(NTAccount)).Value;
        }
    }
}
