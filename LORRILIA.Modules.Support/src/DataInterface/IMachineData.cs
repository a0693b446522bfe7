/*
 * Contract for machine and process queries: module and procedure lookups, WOW64 and 64-bit checks,
 * and the operating system as WMIOperatingSystem.
 */
using LORRILIA.Modules.Support.Entity;
using System;
using System.Management;

namespace LORRILIA.Modules.Support.DataInterface
{
    interface IMachineData
    {
        IntPtr GetModuleHandle(string moduleName);

        /// <summary>
        /// Takes a module handle such as the one GetModuleHandle returns.
        /// </summary>
        IntPtr GetProcAddress(IntPtr hModule, string methodName);

        bool IsWow64Process(IntPtr hProcess);

        IntPtr GetCurrentProcess();

        bool Is64BitProcess();

        WMIOperatingSystem GetOperatingSystem();      
    }
}
