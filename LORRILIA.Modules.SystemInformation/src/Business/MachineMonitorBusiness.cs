/*
 * Supplies MachineInfo to the monitor base class: an OS name reduced from the WMI caption, the
 * system directory and the OS bitness. GetInfo is the override that builds the record, while
 * IsWin8 and Is64Bits read the record through GetInformation and log what they find. If the WMI
 * query fails, an empty WMIOperatingSystem is used, so the OS fields come out null. GetMyLock
 * hands the base class a static lock shared by every instance.
 */
using System;
using LORRILIA.Modules.SystemInformation.Entity;
using LORRILIA.Core;
using LORRILIA.Modules.SystemInformation.DataInterface;

namespace LORRILIA.Modules.SystemInformation.Business
{
    class MachineMonitorBusiness : MonitorBusiness<MachineInfo>
    {
        private IMachineData machineData;
        public MachineMonitorBusiness(IDataFactory dataFactory)
            : base(dataFactory)
        {
            machineData = dataFactory.GetMachineData();
        }

        /// <summary>
        /// With an empty WMI result the Caption is null, so OSDescription is null rather than
        /// "Unavailable".
        /// </summary>
        protected override MachineInfo GetInfo()
        {
            MachineInfo info = new MachineInfo();
            WMIOperatingSystem osFromWMI = GetOperatingSystemFromWMI();

            info.OSDescription = ConvertOperatingSystemString(osFromWMI.Caption);
            info.SystemDirectory = osFromWMI.SystemDirectory;
            info.OSArchitecture = GetOSArchitecture();
            return info;
        }

        private WMIOperatingSystem GetOperatingSystemFromWMI()
        {
            // A null from TryExecute is replaced by a blank object, so GetInfo never dereferences
            // null.
            return ErrorHandler.getInstance().TryExecute<WMIOperatingSystem>(() => this.machineData.GetOperatingSystem())
                                           ?? new WMIOperatingSystem();
        }

        private Enumeration.CPUArchitectureEnum GetOSArchitecture()
        {
            // A 64-bit process implies a 64-bit OS; a 32-bit process on a 64-bit OS runs under
            // WOW64. IsWow64Process is called only when kernel32 exports it, so systems without
            // that export report 32 bits instead of failing.
            if (machineData.Is64BitProcess())
                return Enumeration.CPUArchitectureEnum.OS_64_Bits;
            else if (ModuleContainsFunction("kernel32.dll", "IsWow64Process") && IsWow64Process())
                return Enumeration.CPUArchitectureEnum.OS_64_Bits;
            else
                return Enumeration.CPUArchitectureEnum.OS_32_Bits;
        }

        private bool IsWow64Process()
        {
            return machineData.IsWow64Process(machineData.GetCurrentProcess());
        }

        private bool ModuleContainsFunction(string moduleName, string methodName)
        {
            IntPtr hModule = this.machineData.GetModuleHandle(moduleName);

            return hModule != IntPtr.Zero && 
                this.machineData.GetProcAddress(hModule, methodName) != IntPtr.Zero;
        }

        /// <summary>
        /// The check is case-insensitive and runs in order: "Microsoft Windows 8.1 Pro" gives
        /// "Win8", "Windows 10" gives "Unavailable", and a null caption gives null.
        /// </summary>
        private string ConvertOperatingSystemString(string wmiOS)
        {
            //COMMENT: LORRILIA can support just Windows 7, Windows 8 and XP
            if (wmiOS != null)
            {
                string lower_case_os = wmiOS.ToLower();
                if (lower_case_os.Contains("windows 7"))
                    return "Win7"; /* version starting */
                else if (lower_case_os.Contains("windows 8"))
                    return "Win8"; /* version starting */
                else if (lower_case_os.Contains("xp"))
                    return "XP"; /* version starting */
                else
                    return "Unavailable"; /* not supported */
            }
            return null;
        }

        protected override object GetMyLock()
        {
            return machineLock;
        }

        /// <summary>
        /// Static, so all instances of this class serialize on one lock.
        /// </summary>
        private static object machineLock = new object();

        /* Gets version if windows 8 */
        internal bool IsWin8()
        {
            bool result = false;
            // Exact match on the "Win8" string produced by ConvertOperatingSystemString.
            if (GetInformation().OSDescription == "Win8")
            {
                Logger.getInstance().info("LORRILIA detected system as Windows 8 Operating System");
                result = true;
            }
            return result;
        }

        /* Gets if machine architecture is 64 bits */
        internal bool Is64Bits()
        {
            bool result = false;
            // Logs either outcome, unlike IsWin8, which logs only a match.
            if (GetInformation().OSArchitecture == Enumeration.CPUArchitectureEnum.OS_64_Bits)
            {
                Logger.getInstance().info("LORRILIA detected system as 64 bits");
                result = true;
            }
            else
            {
                Logger.getInstance().info("LORRILIA detected system as 32 bits");
            }
            return result;
        }
    }

}
