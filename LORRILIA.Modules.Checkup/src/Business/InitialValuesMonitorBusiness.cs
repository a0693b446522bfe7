/*
 * Assembles an InitialValuesInfo snapshot from the cached results of the BIOS, machine, debug,
 * settings and system monitors, plus values read through IInitialValuesData and a processor list.
 * Debug values take priority: a non-empty serial number or product in DebugInfo replaces the BIOS
 * serial or the data source's product. The internal GetSerialNumber and GetProduct overloads apply
 * the same rules without building the whole snapshot.
 */
using LORRILIA.Modules.Checkup.Entity;
using System;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Checkup.Aspect;
using LORRILIA.Modules.Checkup.DataInterface;
using LORRILIA.Modules.Checkup.Entity.Attribute;

namespace LORRILIA.Modules.Checkup.Business
{
    [CanExecuteAttribute]
    [LogAspect]
    class InitialValuesMonitorBusiness : MonitorBusiness<InitialValuesInfo>
    {
        private IInitialValuesData initialValuesData;
        private static object initialValuesLock = new object();

        public InitialValuesMonitorBusiness(IDataFactory dataFactory) : base(dataFactory)
        {
            initialValuesData = dataFactory.GetInitialValuesData();
        }

        protected override object GetMyLock()
        {
            return initialValuesLock;
        }

        /// <summary>
        /// Each nested monitor is created fresh but reads the shared cache. These calls come from
        /// the same assembly, so a reset requested on the outer GetInformation reaches them through
        /// CacheManager.IsResetingCache, and they are rebuilt as well.
        /// </summary>
        protected override InitialValuesInfo GetInfo()
        {
            InitialValuesInfo info = new InitialValuesInfo();
            FPSMBiosMonitorBusiness fpsmBios = new FPSMBiosMonitorBusiness(DataFactory);
            FPSMBiosInfo objFPSMBios = fpsmBios.GetInformation();
            MachineInfo objMachine = new MachineMonitorBusiness(DataFactory).GetInformation();
            var objDebug = new DebugMonitorBusiness(DataFactory).GetInformation();

            string staBiosVersion = GetBIOSVersion();

            // Any architecture value other than the 32-bit one, including an unset value, is
            // reported as x64.
            if (objMachine.OSArchitecture == CPUArchitecture.OS_32_Bits)
            {
                info.Platform = "x86";
            }
            else
            {
                info.Platform = "x64";
            }

            info.SMBIOSBIOSVersion = staBiosVersion;
            info.SerialNumber = GetSerialNumber(objDebug, objFPSMBios);
            info.OS = objMachine.OSDescription;
            info.SystemDirectory = objMachine.SystemDirectory;
            info.CurrentUICulture = initialValuesData.GetCurrentUICulture();
            info.InstalledUICulture = initialValuesData.GetInstalledUICulture();
            info.ProgramDataPath = Util.ProgramDataEvritraPath;
            info.Settings = new SettingsMonitorBusiness(DataFactory).GetInformation();
            info.Product = GetProduct(objDebug, objFPSMBios);
            info.ChassisTypes = objFPSMBios.ChassisType;
            info.MachineType = objFPSMBios.MachineType;
            info.MachineTypeExtension = objFPSMBios.MachineTypeExtension;
            info.Manufacturer = objFPSMBios.Manufacturer;

            try
            {
                // Only the processor lookup is guarded here. If it fails, LstCPUS stays unset
                // while the other fields remain filled.
                info.LstCPUS = new ProcessorBusiness().GetInformation();
            }
            catch (Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
            }

            SystemMonitorBusiness system = new SystemMonitorBusiness(DataFactory);
            info.hasSIO = system.HasSuperIO();

            return info;
        }

        private String GetBIOSVersion()
        {
            return ErrorHandler.getInstance().TryExecute(() => initialValuesData.GetBIOSVersion());
        }

        internal string GetSerialNumber()
        {
            return GetSerialNumber(new DebugMonitorBusiness(DataFactory).GetInformation(), new FPSMBiosMonitorBusiness(DataFactory).GetInformation());
        }

        private string GetSerialNumber(DebugInfo debug, FPSMBiosInfo fpSMBios)
        {
            // An empty debug serial falls back to the BIOS SN, which can itself be null when the
            // BIOS read failed.
            if (String.IsNullOrEmpty(debug.SerialNumber))
            {
                return fpSMBios.SN;
            }
            return debug.SerialNumber;
        }

        internal string GetProduct()
        {
            return GetProduct(new DebugMonitorBusiness(DataFactory).GetInformation(), new FPSMBiosMonitorBusiness(DataFactory).GetInformation());
        }

        private string GetProduct(DebugInfo debug, FPSMBiosInfo fpSMBios)
        {
            // An empty debug product falls back to the value from initialValuesData.
            if (String.IsNullOrEmpty(debug.Product))
            {
                return GetProductFromWMI();
            }

            return debug.Product;
        }

        private string GetProductFromWMI()
        {
            return ErrorHandler.getInstance().TryExecute(() => initialValuesData.GetProductInfo());
        }
    }
}
