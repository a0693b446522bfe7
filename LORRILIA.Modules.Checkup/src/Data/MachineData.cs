using LORRILIA.Core;
using LORRILIA.Core.Windows;
using LORRILIA.Modules.Checkup.DataInterface;
using LORRILIA.Modules.Checkup.Entity;
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace LORRILIA.Modules.Checkup.Data
{
    class MachineData : IMachineData
    {
        [DllImport("kernel32.dll", EntryPoint = "GetModuleHandle", CharSet = CharSet.Auto)]
        private static extern IntPtr NativeGetModuleHandle(string moduleName);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi)]
        private static extern IntPtr NativeGetProcAddress(IntPtr hModule, string methodName);

        [DllImport("kernel32.dll", EntryPoint = "IsWow64Process")]
        private static extern bool NativeIsWow64Process(IntPtr hProcess, out bool wow64Process);

        [DllImport("kernel32.dll", EntryPoint = "GetCurrentProcess")]
        private static extern IntPtr NativeGetCurrentProcess();

        public nint GetModuleHandle(string moduleName)
        {
            return NativeGetModuleHandle(moduleName);
        }

        public nint GetProcAddress(nint hModule, string methodName)
        {
            return NativeGetProcAddress(hModule, methodName);
        }

        public bool IsWow64Process(nint hProcess)
        {
            bool wow64Process;
            return NativeIsWow64Process(hProcess, out wow64Process) && wow64Process;
        }

        public nint GetCurrentProcess()
        {
            return NativeGetCurrentProcess();
        }

        public bool Is64BitProcess()
        {
            return Environment.Is64BitProcess;
        }

        public WMIOperatingSystem GetOperatingSystem()
        {
            return new WMI("Win32_OperatingSystem").Query(new[] { "Caption", "SystemDirectory" })
                .Select(row => new WMIOperatingSystem { Caption = Util.GetValue(row["Caption"]), SystemDirectory = Util.GetValue(row["SystemDirectory"]) })
                .FirstOrDefault();
        }
    }
}
