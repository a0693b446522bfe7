using Microsoft.Win32;
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace LORRILIA.Core.Security
{ 
    public class RegistryClass64
    {
        // Constants for common/popular hive keys
        public static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
        public static UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001u);

        // In addition to Hive, there is also which view of Hive you want - 32, 64, or registry default
        // https://msdn.microsoft.com/en-us/library/windows/desktop/ms724878(v=vs.85).aspx
        public enum RegSAM
        {
            QueryValue = 0x0001,
            SetValue = 0x0002,
            CreateSubKey = 0x0004,
            EnumerateSubKeys = 0x0008,
            Notify = 0x0010,
            CreateLink = 0x0020,
            WOW64_32Key = 0x0200,
            WOW64_64Key = 0x0100,
            WOW64_Res = 0x0300,
            Read = 0x00020019,
            Write = 0x00020006,
            Execute = 0x00020019,
            AllAccess = 0x000F003F
        }

        /// <summary>
        /// https://msdn.microsoft.com/en-us/library/windows/desktop/ms724878(v=vs.85).aspx
        /// </summary>
        public enum RegHive : uint
        {
            HKEY_CLASSES_ROOT = 0x80000000u,
            HKEY_CURRENT_USER = 0x80000001u,
            HKEY_LOCAL_MACHINE = 0x80000002u,
            HKEY_USERS = 0x80000003u,
            HKEY_CURRENT_CONFIG = 0x80000005u
        }

        [DllImport("Advapi32.dll")]
        static extern uint RegOpenKeyEx(
                                            UIntPtr hKey,
                                            string lpSubKey,
                                            uint ulOptions,
                                            int samDesired,
                                            out IntPtr phkResult);

        [DllImport("Advapi32.dll")]
        static extern uint RegCloseKey(
            IntPtr hKey);

        [DllImport("advapi32.dll")]
        public static extern int RegQueryValueEx(
                                            int hKey,
                                            string lpValueName,
                                            int lpReserved,
                                            ref uint lpType,
                                            StringBuilder lpData,
                                            ref uint lpcbData);

        [DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx")]
        static extern int RegQueryValueEx(
                                            IntPtr hKey,
                                            string lpValueName,
                                            int lpReserved,
                                            ref uint lpType,
                                            StringBuilder lpData,
                                            ref uint lpcbData);

        // With a HIVE and a KEY, you can get the (default) value

        // Note that AnyCPU apps that use this on a 32-bit Windows instance will sometimes show a
        // 32-bit and a 64-bit value as they are redirected to different view of the respective Hive
        public static string GetRegKey64(UIntPtr inHive, string inKeyName, string inPropertyName)
        {

            return GetRegKey64(inHive, inKeyName, RegSAM.WOW64_64Key, inPropertyName); // 64-bit value
        }

        // Use this if you are running as 32-bit app on 32-bit Windows
        public static string GetRegKey32(UIntPtr inHive, string inKeyName, string inPropertyName)
        {

            return GetRegKey64(inHive, inKeyName, RegSAM.WOW64_32Key, inPropertyName); // 32-bit value
        }

        // With a HIVE and a KEY, you can get the (default) value
        public static string GetRegKey64(UIntPtr inHive, string inKeyName, RegSAM in32or64key, string inPropertyName)
        {
            IntPtr hkey = IntPtr.Zero;

            try
            {
                uint lResult = RegOpenKeyEx(inHive, inKeyName, 0, (int)RegSAM.QueryValue | (int)in32or64key, out hkey);
                if (lResult != 0)
                {
                    return null;
                }

                uint lpType = 0;
                uint lpcbData = 1024;
                StringBuilder valueBuffer = new StringBuilder(1024);
                RegQueryValueEx(hkey, inPropertyName, 0, ref lpType, valueBuffer, ref lpcbData);

                return valueBuffer.ToString();
            }

            finally
            {
                if (hkey != IntPtr.Zero)
                {
                    RegCloseKey(hkey);
                }
            }
        }

    }
}
