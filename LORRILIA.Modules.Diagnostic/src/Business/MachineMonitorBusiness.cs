/*
 * Builds a MachineInfo describing the operating system: the WMI caption becomes a short tag, the
 * WMI system directory is copied, and the OS bitness is worked out separately. It plugs into
 * MonitorBusiness<MachineInfo> by overriding GetInfo, which produces the data, and GetMyLock,
 * which supplies the lock object. IsWin8 and Is64Bits read the MachineInfo returned by the
 * inherited GetInformation and log what they find. Every machine query goes through the
 * IMachineData taken from the data factory in the constructor.
 */
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Diagnostic.DataInterface;
using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.Business
{
    class MachineMonitorBusiness : MonitorBusiness<MachineInfo>
    {
        /// <summary>
        /// Static, so every instance hands the same object to the base class through GetMyLock.
        /// </summary>
        private static object machineLock = new object();
        private IMachineData machineData;

        public MachineMonitorBusiness(IDataFactory dataFactory) : base(dataFactory)
        {
            machineData = dataFactory.GetMachineData();
        }

        protected override MachineInfo GetInfo()
        {
            var newMachineInfo = new MachineInfo();
            var wmiOS = this.GetOperatingSystemFromWMI();
            // The caption is reduced to "Win7", "Win8", "XP", "Unavailable" or null before it is
            // stored.
            newMachineInfo.OSDescription = ConvertOperatingSystemString(wmiOS.Caption);
            newMachineInfo.SystemDirectory = wmiOS.SystemDirectory;
            newMachineInfo.OSArchitecture = GetOSArchitecture();
            return newMachineInfo;
        }

        protected override object GetMyLock()
        {
            return machineLock;
        }

        internal bool IsWin8()
        {
            var isWin8 = false;
            // Compares against the exact tag that ConvertOperatingSystemString produces for
            // captions containing "windows 8".
            if (this.GetInformation().OSDescription == "Win8")
            {
                Logger.getInstance().info("LORRILIA detected system as Windows 8 Operating System");
                isWin8 = true;
            }
            return isWin8;
        }

        internal bool Is64Bits()
        {
            var is64Bits = false;
            if (GetInformation().OSArchitecture == CPUArchitecture.OS_64_Bits)
            {
                Logger.getInstance().info("LORRILIA detected system as 64 bits");
                is64Bits = true;
            }
            else
            {
                Logger.getInstance().info("LORRILIA detected system as 32 bits");
            }
            return is64Bits;
        }
        #region Auxiliar Methods
        private WMIOperatingSystem GetOperatingSystemFromWMI()
        {
            // If TryExecute yields null, an empty WMIOperatingSystem is used instead, so GetInfo
            // can read its properties without a null check.
            return ErrorHandler.getInstance().TryExecute(() => { return machineData.GetOperatingSystem(); }) ?? new WMIOperatingSystem();
        }

        private CPUArchitecture GetOSArchitecture()
        {
            // A 64-bit process can only run on a 64-bit OS, so no further check is needed.
            if (machineData.Is64BitProcess())
            {
                return CPUArchitecture.OS_64_Bits;
            }

            // The && short-circuits, so IsWow64Process is called only when kernel32 exports it.
            // Example: a 32-bit process on 64-bit Windows gets false from Is64BitProcess, finds
            // the export, gets true from IsWow64Process, and the result is OS_64_Bits.
            if (ModuleContainsFunction("kernel32.dll", "IsWow64Process") && IsWow64Process())
            {
                return CPUArchitecture.OS_64_Bits;
            }

            return CPUArchitecture.OS_32_Bits;
        }

        private bool IsWow64Process()
        {
            return machineData.IsWow64Process(machineData.GetCurrentProcess());
        }

        private bool ModuleContainsFunction(string moduleName, string methodName)
        {
            var moduleHandle = machineData.GetModuleHandle(moduleName);
            // Short-circuit: GetProcAddress is never called with a zero module handle.
            return moduleHandle != System.IntPtr.Zero && machineData.GetProcAddress(moduleHandle, methodName) != System.IntPtr.Zero;
        }

        /// <summary>
        /// Matches case-insensitively and in this order. "Microsoft Windows 8.1 Pro" lowers to text
        /// containing "windows 8" and gives "Win8". "Microsoft Windows XP Professional" gives "XP".
        /// Any other non-null caption gives "Unavailable", and null gives null.
        /// </summary>
        private string ConvertOperatingSystemString(string wmiOS)
        {
            if(wmiOS != null)
            {
                var wmiLowerOS = wmiOS.ToLower();

                if (wmiLowerOS.Contains("windows 7"))
                {
                    return "Win7";
                }
                if (wmiLowerOS.Contains("windows 8"))
                {
                    return "Win8";
                }
                if (wmiLowerOS.Contains("xp"))
                {
                    return "XP";
                }
                return "Unavailable";
            }
            return null;
        }
        #endregion
    }
}
