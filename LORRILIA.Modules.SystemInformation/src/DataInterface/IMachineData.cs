using System;
using LORRILIA.Modules.SystemInformation.Entity;

namespace LORRILIA.Modules.SystemInformation.DataInterface
{
    internal interface IMachineData
    {
        /// <summary>
        /// Gets the module handle.
        /// </summary>
        /// <param name="moduleName">Name of the module.</param>
        IntPtr GetModuleHandle(string moduleName);

        /// <summary>
        /// Gets the proc address.
        /// </summary>
        /// <param name="hModule">The h module.</param>
        /// <param name="methodName">Name of the method.</param>
        IntPtr GetProcAddress(IntPtr hModule, String methodName);

        /// <summary>
        /// Determines whether [is wow64 process].
        /// </summary>
        /// <param name="hProcess">The h process.</param>
        bool IsWow64Process(IntPtr hProcess);

        /// <summary>
        /// Gets the current process.
        /// </summary>
        IntPtr GetCurrentProcess();

        /// <summary>
        /// Determines whether [is64 bit process].
        /// </summary>
        bool Is64BitProcess();


        WMIOperatingSystem GetOperatingSystem();
    }
}
