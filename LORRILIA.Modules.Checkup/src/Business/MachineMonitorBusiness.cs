/*
 * Builds a MachineInfo snapshot of the host: the WMI operating system caption reduced to a short
 * label, the system directory, and whether the OS is 64-bit. The machine data source comes from
 * the factory at construction and serves every WMI and native-module query. GetInfo is the
 * override that fills the snapshot, while IsWin8 and Is64Bits read fields of GetInformation's
 * result and log what they find. A static lock object, handed out by GetMyLock, is shared by all
 * instances.
 */
namespace LORRILIA.Modules.Checkup.Business
{
    using LORRILIA.Core;
	using LORRILIA.Core.Helper;
	using LORRILIA.Modules.Checkup.Aspect;
	using LORRILIA.Modules.Checkup.DataInterface;
	using LORRILIA.Modules.Checkup.Entity;
	using LORRILIA.Modules.Checkup.Entity.Attribute;
	using System;

	[LogAspect, CanExecute]
    internal class MachineMonitorBusiness : MonitorBusiness<MachineInfo>
    {
        private static object machineLock = new object();
        private IMachineData machineData;

        public MachineMonitorBusiness(IDataFactory dataFactory) : base(dataFactory)
        {
            this.machineData = dataFactory.GetMachineData();
        }

        protected override MachineInfo GetInfo()
        {
            MachineInfo info = new MachineInfo();

            // GetOperatingSystemFromWMI substitutes an empty object for a null result, so reading
            // Caption and SystemDirectory here does not dereference null.
            WMIOperatingSystem wmiOS = this.GetOperatingSystemFromWMI();

            info.OSDescription = this.ConvertOperatingSystemString(wmiOS.Caption);
            info.SystemDirectory = wmiOS.SystemDirectory;
            info.OSArchitecture = this.GetOSArchitecture();

            return info;
        }

        protected override object GetMyLock()
        {
            return MachineMonitorBusiness.machineLock;
        }

        internal bool IsWin8()
        {
            bool isWin8 = false;
            // Compares against the exact label that ConvertOperatingSystemString produces.
            if (this.GetInformation().OSDescription == "Win8")
            {
                Logger.getInstance().info("LORRILIA detected system as Windows 8 Operating System");
                isWin8 = true;
            }
            return isWin8;
        }

        internal bool Is64Bits()
        {
            bool is64bits = false;
            if (this.GetInformation().OSArchitecture == CPUArchitecture.OS_64_Bits)
            {
                Logger.getInstance().info("LORRILIA detected system as 64 bits");
                is64bits = true;
            }
            else
                Logger.getInstance().info("LORRILIA detected system as 32 bits");
            return is64bits;
        }

        private WMIOperatingSystem GetOperatingSystemFromWMI()
        {
            return ErrorHandler.getInstance().TryExecute<WMIOperatingSystem>(() => {
                return this.machineData.GetOperatingSystem();
            }) ?? new WMIOperatingSystem();
        }

        private CPUArchitecture GetOSArchitecture()
        {
            // A 64-bit process can only run on a 64-bit OS. Otherwise, a 32-bit process running
            // under WOW64 also means a 64-bit OS. The export is looked up first so that
            // IsWow64Process is only called where kernel32 provides it, and && skips the call when
            // it does not.
            if (this.machineData.Is64BitProcess())
                return CPUArchitecture.OS_64_Bits;

            if (this.ModuleContainsFunction("kernel32.dll", "IsWow64Process") && this.IsWow64Process())
                return CPUArchitecture.OS_64_Bits;

            return CPUArchitecture.OS_32_Bits;
        }

        private bool ModuleContainsFunction(string moduleName, string methodName)
        {
            var handle = this.machineData.GetModuleHandle(moduleName);
            // Short-circuiting keeps a zero handle from ever reaching GetProcAddress.
            return handle != IntPtr.Zero && this.machineData.GetProcAddress(handle, methodName) != IntPtr.Zero;
        }

        private String ConvertOperatingSystemString(string wmiOS)
        {
            if (wmiOS != null)
            {
                // Order matters and matching is on lowercase substrings. "Microsoft Windows 7
                // Professional" gives Win7, "Microsoft Windows XP Professional" gives XP,
                // "Microsoft Windows 10 Pro" matches none and gives Unavailable, and a null
                // caption gives null.
                string description = wmiOS.ToLower();

                if (description.Contains("windows 7"))
                    return "Win7";

                if (description.Contains("windows 8"))
                    return "Win8";

                if (description.Contains("xp"))
                    return "XP";

                return "Unavailable";
            }

            return null;
        }

        private bool IsWow64Process()
        {
            IntPtr process = this.machineData.GetCurrentProcess();
            return this.machineData.IsWow64Process(process);
        }
	}
}
