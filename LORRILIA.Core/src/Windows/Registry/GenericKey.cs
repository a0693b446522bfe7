using System;
using System.Collections.Generic;
using Win32 = Microsoft.Win32;

namespace LORRILIA.Core.Windows.Registry
{
    public enum Options
    {
        Open,
        OpenOrCreate
    }

    /// <summary>
    /// A registry key reached by navigation (LocalMachine.Software.Microsoft…). Reading an absent key
    /// or value throws, so that callers can fall back from HKLM to HKCU to undefined.
    /// </summary>
    public class GenericKey<T> where T : GenericKey<T>, new()
    {
        private Win32.RegistryKey hive;
        private string path = string.Empty;
        private Options options = Options.Open;

        public static T LocalMachine { get { return new T { hive = Win32.Registry.LocalMachine }; } }

        public static T CurrentUser { get { return new T { hive = Win32.Registry.CurrentUser }; } }

        #region Registry keys
        public T Software { get { return NewSubKey("SOFTWARE", (T)this); } }

        public T Microsoft { get { return NewSubKey("Microsoft", (T)this); } }

        public T Windows { get { return NewSubKey("Windows", (T)this); } }

        public T CurrentVersion { get { return NewSubKey("CurrentVersion", (T)this); } }

        public T AppPaths { get { return NewSubKey("App Paths", (T)this); } }

        public T LorriliaExe { get { return NewSubKey("LORRILIA.exe", (T)this); } }

        public T Evritra { get { return NewSubKey("Evritra", (T)this); } }

        public T EvritraSolutionCenter { get { return NewSubKey("EvritraSolutionCenter", (T)this); } }
        #endregion Registry keys

        public string Path { get { return GetValue<string>("Path"); } }

        public T NewSubKey(string name, T parent)
        {
            return new T
            {
                hive = parent.hive,
                path = string.IsNullOrEmpty(parent.path) ? name : parent.path + "\\" + name,
                options = parent.options
            };
        }

        public T SetOptions(Options options)
        {
            this.options = options;
            return (T)this;
        }

        public string GetPath()
        {
            return hive.Name + "\\" + path;
        }

        public V GetValue<V>(string valueName)
        {
            using (Win32.RegistryKey key = hive.OpenSubKey(path))
            {
                object value = key == null ? null : key.GetValue(valueName);
                if (value == null)
                {
                    throw new KeyNotFoundException(string.Format("Registry value {0}\\{1} not found", GetPath(), valueName));
                }
                if (typeof(V) == typeof(bool) && !(value is string))
                {
                    value = Convert.ToInt32(value) != 0;
                }
                return (V)Convert.ChangeType(value, typeof(V));
            }
        }

        public void SetValue(string valueName, object value)
        {
            using (Win32.RegistryKey key = options == Options.OpenOrCreate ? hive.CreateSubKey(path) : hive.OpenSubKey(path, true))
            {
                if (key == null)
                {
                    throw new KeyNotFoundException(string.Format("Registry key {0} not found", GetPath()));
                }
                key.SetValue(valueName, value);
            }
        }
    }

    public sealed class Key : GenericKey<Key>
    {
    }
}
