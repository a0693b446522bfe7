using Microsoft.Win32;

namespace LORRILIA.Core.Security
{
    /// <summary>
    ///See https://docs.microsoft.com/en-us/dotnet/api/microsoft.win32.registry?redirectedfrom=MSDN&view=netframework-4.7.1#examples
    /// </summary>
    
    public class RegistryClass
    {
        /// <summary>
        /// Read a register on the Local Machine
        /// </summary>
        /// <param name="strKey">
        /// Such as @"Software\MyTest"
        /// </param>
        /// <returns></returns>
        public static RegistryKey GetRegistry(string strKey)
        {
            // OpenSubKey returns null when the key does not exist; the key is opened read-only and
            // the caller must dispose it.
            RegistryKey registry = Registry.LocalMachine.OpenSubKey(strKey);
            return registry;
        }

        /// <summary>
        /// Read a register on the Classes Root
        /// </summary>
        /// <param name="strKey">
        /// Such as @"Software\MyTest"
        /// </param>
        public static RegistryKey GetRegistryRoot(string strKey)
        {
            // Same as GetRegistry but under Classes Root; returns null when the key is absent.
            RegistryKey registry = Registry.ClassesRoot.OpenSubKey(strKey);
            return registry;
        }

        /// <summary>
        /// Remove a register on the Local Machine
        /// </summary>
        /// <param name="strKey">Local Machine keys, such as Software\\MyTest\\</param>
        /// <returns>Result of the deletion of the selected Key</returns>
        public static bool RemoveRegKey(string strKey)
        {
            try
            {
                // Deletes the key with all its subkeys; a missing key or denied access throws,
                // which is reported as false.
                Registry.LocalMachine.DeleteSubKeyTree(strKey);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }/// <summary>
         /// This methods allows to add a property and its given value to the registry associated with a
         /// provided key
         /// </summary>
         /// <param name="strKey">Registry key path, such as "Software\\BIOS_Win",
         /// this point to Local Machines</param>
         /// <param name="strProperty">Property name</param>
         /// <param name="strPropertyValue">Given value to the requested property</param>
         /// <returns> True if the process was successfull</returns>
        public static bool CreateRegProperty(string strKey, string strProperty, string strPropertyValue)
        {
            try
            {
                // Opened writable and never created here, so a missing path returns false; an
                // existing value of the same name is overwritten as a string.
                using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(strKey, true))
                {
                    // Its posible to have no Registry key
                    if (rk != null)
                        rk.SetValue(strProperty, strPropertyValue, Microsoft.Win32.RegistryValueKind.String);
                    else
                        return false;
                }
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

    }
}
