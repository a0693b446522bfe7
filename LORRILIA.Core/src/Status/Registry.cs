/*
 * Reads and writes the registry value named by REG_KEY_STATUS_PATH under the LocalMachine
 * Software\Microsoft\Windows\CurrentVersion\AppPaths\LorriliaExe key chain, through the nested Key
 * type's StatusXmlFilePath property.
 */
using LORRILIA.Core.Windows.Registry;
using System;

namespace LORRILIA.Core.Status
{
    public sealed class Registry
    {
        public sealed class Key : GenericKey<Key>
        {
            public string StatusXmlFilePath
            {
                get { return GetValue<string>(REG_KEY_STATUS_PATH); }
                set { SetValue(REG_KEY_STATUS_PATH, value); }
            }
        }

        private const string REG_KEY_STATUS_PATH = "xmlStatusPath2";

        public static string StatusXmlFilePath()
        {
            try
            {
                return GenericKey<Key>.LocalMachine.Software.Microsoft.Windows.CurrentVersion.AppPaths.LorriliaExe.StatusXmlFilePath;
            }
            catch (Exception)
            {
                // Any exception while walking the chain or reading the value yields an empty
                // string, so callers cannot tell a failure from an empty setting.
                return String.Empty;
            }
        }

        public static void CreateStatusXmlFilePath()
        {
            var options = Options.OpenOrCreate;
            // Each level of the chain gets Options.OpenOrCreate before the next level is reached,
            // and the value is then written at the last node.
            var node = GenericKey<Key>.LocalMachine.Software.Microsoft.SetOptions(options).Windows.SetOptions(options).CurrentVersion.SetOptions(options).AppPaths.SetOptions(options).LorriliaExe.SetOptions(options);
            
            node.StatusXmlFilePath = PathHelper.GetLorriliaStatusPath();
        }
    }
}
