using System;
using System.Linq;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Security.DataInterface;
using LORRILIA.Modules.Security.Entity;
using LORRILIA.Core;

namespace LORRILIA.Modules.Security.Business {
    class MachineMonitorBusiness : MonitorBusiness<MachineInfo> {
        private IMachineData machineData;
        private static object machineLock = new object();

        public MachineMonitorBusiness(IDataFactory dataFactory)
            : base(dataFactory) {
            this.machineData = dataFactory.GetMachineData();
        }

        protected override MachineInfo GetInfo() {
            MachineInfo machineInfo = new MachineInfo();

            WMIOperatingSystem wmiOperatingSystem = GetOperatingSystemFromWMI();
            machineInfo.OSDescription = ConvertOperatingSystemString(wmiOperatingSystem.Caption);
            machineInfo.SystemDirectory = wmiOperatingSystem.SystemDirectory;
            machineInfo.OSArchitecture = GetOSArchitecture();

            return machineInfo;
        }

		protected override object GetMyLock() {
			return machineLock;
		}
		
		internal bool IsWin8() {
            bool isWin8 = false;

            if (this.GetInformation().OSDescription == "Win8") {
                Logger.getInstance().info("LORRILIA detected system as Windows 8 Operating System");
                isWin8  = true;
            }

            return isWin8;
        }

        internal bool Is64Bits() {
            bool is64bits = false;

            if (GetInformation().OSArchitecture == CPUArchitecture.OS_64_Bits) {
                Logger.getInstance().info("LORRILIA detected system as 64 bits");
                is64bits = true;
            }
            else {
                Logger.getInstance().info("LORRILIA detected system as 32 bits");
            }

            return is64bits;
        }

        private WMIOperatingSystem GetOperatingSystemFromWMI() {
            WMIOperatingSystem wmiOperatingSystem = ErrorHandler.getInstance().TryExecute(delegate() {
                    return this.machineData.GetOperatingSystem();
            });

            if (wmiOperatingSystem == null) {
                wmiOperatingSystem = new WMIOperatingSystem();
            }

            return wmiOperatingSystem;
        }

        private CPUArchitecture GetOSArchitecture() {
            if (this.machineData.Is64BitProcess()) {
                return CPUArchitecture.OS_64_Bits;
            }

            if (ModuleContainsFunction("kernel32.dll", "IsWow64Process") && IsWow64Process()) {
                return CPUArchitecture.OS_64_Bits;
            }

            return CPUArchitecture.OS_32_Bits;
        }

        private bool IsWow64Process() {
            return this.machineData.IsWow64Process(this.machineData.GetCurrentProcess());
        }

        private bool ModuleContainsFunction(string moduleName, string methodName) {
            IntPtr moduleHandle = this.machineData.GetModuleHandle(moduleName);

            return moduleHandle != IntPtr.Zero && this.machineData.GetProcAddress(moduleHandle, methodName) != IntPtr.Zero;
        }

        private string ConvertOperatingSystemString(string wmiOS) {
            if (wmiOS != null) {
                string lowCaseWmiOS = wmiOS.ToLower();
                if (lowCaseWmiOS.Contains("windows 7")) {
                    return "Win7";
                }
                else if (lowCaseWmiOS.Contains("windows 8")) {
                    return "Win8";
                }
                else if (lowCaseWmiOS.Contains("xp")) {
                    return "XP";
                }
                else {
                    return "Unavailable";
                }
            }

            return null;
        }
    }
}
