using LORRILIA.Modules.Security.Entity;
using System;

namespace LORRILIA.Modules.Security.DataInterface
{
    internal interface IMachineData
    {
        IntPtr GetModuleHandle(string moduleName);

        IntPtr GetProcAddress(IntPtr hModule, string methodName);

        /// <summary>
        /// Determines whether the specified process is running under WOW64.
        /// </summary>
        bool IsWow64Process(IntPtr hProcess);
            
        /// <summary>
        /// Get active process.
        /// </summary>
        IntPtr GetCurrentProcess();

        /// <summary>
        /// A 32-bit process on 64-bit Windows returns false here but true from IsWow64Process.
        /// </summary>
        bool Is64BitProcess();

        WMIOperatingSystem GetOperatingSystem();
    }
}
