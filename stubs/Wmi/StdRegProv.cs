// Stand-in for WMI's registry provider, StdRegProv (root\default), part of System.Management's stand-in.
// The methods LORRILIA invokes, EnumKey and GetStringValue, hand on to Microsoft.Win32.Registry, which Mono
// keeps in files. hDefKey: 0x80000000 HKCR, 0x80000001 HKCU, 0x80000002 HKLM, 0x80000003 HKU.
// ReturnValue: 0 done, 2 key or value not found, 0x80041005 value not a string; 1 for any other class or method.
using System;
using Microsoft.Win32;

namespace System.Management
{
    internal static class StdRegProv
    {
        private const uint TYPE_MISMATCH = 0x80041005;

        internal static string[] ParameterNames(string methodName)
        {
            switch (methodName)
            {
                case "EnumKey": return new[] { "hDefKey", "sSubKeyName", "sNames" };
                case "GetStringValue": return new[] { "hDefKey", "sSubKeyName", "sValueName", "sValue" };
                default: return new string[0];
            }
        }

        internal static ManagementBaseObject Invoke(string className, string methodName, ManagementBaseObject inParameters)
        {
            ManagementBaseObject result = new ManagementBaseObject();
            result["ReturnValue"] = 1u;
            if (!string.Equals(className, "StdRegProv", StringComparison.OrdinalIgnoreCase) || ParameterNames(methodName).Length == 0)
            {
                return result;
            }
            RegistryHive hive = (RegistryHive)unchecked((int)Convert.ToUInt32(inParameters["hDefKey"]));
            using (RegistryKey root = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            using (RegistryKey key = root.OpenSubKey((string)inParameters["sSubKeyName"]))
            {
                if (key == null)
                {
                    result["ReturnValue"] = 2u;
                }
                else if (methodName == "EnumKey")
                {
                    result["sNames"] = key.GetSubKeyNames();
                    result["ReturnValue"] = 0u;
                }
                else
                {
                    object value = key.GetValue((string)inParameters["sValueName"]);
                    result["sValue"] = value as string;
                    result["ReturnValue"] = value == null ? 2u : value is string ? 0u : TYPE_MISMATCH;
                }
            }
            return result;
        }
    }
}
