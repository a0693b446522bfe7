using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using LORRILIA.Core;
using LORRILIA.Core.Windows;
using LORRILIA.Modules.Security.DataInterface;
using LORRILIA.Modules.Security.Entity;

namespace LORRILIA.Modules.Security.Data
{
    /// <summary>
    /// The operating system: kernel32's WOW64 probe and WMI's Win32_OperatingSystem.
    /// </summary>
    internal class MachineData : IMachineData
    {
        public IntPtr GetModuleHandle(string moduleName)
        {
            return NativeMethods.GetModuleHandle(moduleName);
        }

        public IntPtr GetProcAddress(IntPtr hModule, string methodName)
        {
            return NativeMethods.GetProcAddress(hModule, methodName);
        }

        public bool IsWow64Process(IntPtr hProcess)
        {
            bool isWow64;
            return NativeMethods.IsWow64Process(hProcess, out isWow64) && isWow64;
        }

        public IntPtr GetCurrentProcess()
        {
            return NativeMethods.GetCurrentProcess();
        }

        public bool Is64BitProcess()
        {
            return Environment.Is64BitProcess;
        }

        public WMIOperatingSystem GetOperatingSystem()
        {
            List<Dictionary<string, object>> rows = new WMI("Win32_OperatingSystem").Query(new[] { "Caption", "SystemDirectory" });
            if (rows.Count == 0)
            {
                return null;
            }
            return new WMIOperatingSystem { Caption = Util.GetValue(rows[0]["Caption"]), SystemDirectory = Util.GetValue(rows[0]["SystemDirectory"]) };
        }

        private static class NativeMethods
        {
            [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
            internal static extern IntPtr GetModuleHandle(string moduleName);

            [DllImport("kernel32.dll", CharSet = CharSet.Ansi)]
            internal static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

            [DllImport("kernel32.dll")]
            internal static extern bool IsWow64Process(IntPtr hProcess, out bool wow64Process);

            [DllImport("kernel32.dll")]
            internal static extern IntPtr GetCurrentProcess();
        }
    }
}
