using LORRILIA.Core.LargeEnterprise;
using LORRILIA.Core.Security;
using Microsoft.Win32;

namespace LORRILIA.Core
{
    public static class RegistryUtil
    {
        /// <summary>
        /// The hive of the logged-on user (HKEY_USERS\&lt;SID&gt;), writable, as the service sees it; null when no user is logged on.
        /// </summary>
        public static RegistryKey CurrentUserFromAllUsers
        {
            get
            {
                string sid = UserHelper.GetCurrentUserSIDAsService();
                return string.IsNullOrEmpty(sid) ? null : Microsoft.Win32.Registry.Users.OpenSubKey(sid, true);
            }
        }

        public static RegistryKey GetKeyInCurrentUser(string path)
        {
            using (RegistryKey currentUser = CurrentUserFromAllUsers)
            {
                return currentUser == null ? null : currentUser.OpenSubKey(path);
            }
        }

        public static string GetApplicationTitleRegistry()
        {
            return RegistryHelper.GetApplicationTitle();
        }
    }
}
