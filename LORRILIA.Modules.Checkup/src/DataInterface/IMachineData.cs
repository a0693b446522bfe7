/*
 * Declares process and module queries that pass handles and addresses as pointer-sized nint
 * values, plus a 64-bit process check and a read of the operating system's caption and directory.
 */
using LORRILIA.Modules.Checkup.Entity;

namespace LORRILIA.Modules.Checkup.DataInterface
{
    interface IMachineData
    {
        nint GetModuleHandle(string moduleName);
        nint GetProcAddress(nint hModule, string methodName);
        bool IsWow64Process(nint hProcess);
        nint GetCurrentProcess();
        bool Is64BitProcess();
        WMIOperatingSystem GetOperatingSystem();
    }
}
