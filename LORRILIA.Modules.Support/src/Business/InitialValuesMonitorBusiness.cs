/*
 * Assembles InitialValuesInfo, a snapshot of platform, BIOS, OS, locale, product, serial number,
 * settings, CPU and super-IO details, from other monitors and from IInitialValuesData. GetInfo
 * runs while this monitor's lock is held. It calls GetInformation on the SMBIOS, machine, debug
 * and settings monitors, each with its own lock and cached result, and queries ProcessorBusiness
 * and the system monitor. Debug settings can override the serial number and product; otherwise the
 * serial comes from SMBIOS and the product from the data source.
 */
using System;
using LORRILIA.Modules.Support.DataInterface;
using LORRILIA.Modules.Support.Entity;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Core.SystemInfo.Smbios;

namespace LORRILIA.Modules.Support.Business
{
    internal class InitialValuesMonitorBusiness : MonitorBusiness<InitialValuesInfo>
    {
        private static object initialValuesLock = new object();
        private IInitialValuesData initialValuesData;

        public InitialValuesMonitorBusiness(IDataFactory dataFactory) : base(dataFactory)
        {
            initialValuesData = dataFactory.GetInitialValuesData();
        }

        protected override object GetMyLock()
        {
            return initialValuesLock;
        }

        protected override InitialValuesInfo GetInfo()
        {
            InitialValuesInfo info = new InitialValuesInfo();
            // These monitors are built on this monitor's DataFactory so they read from the same
            // data sources; their results come from the shared cache when present.
            FPSMBiosMonitorBusiness fpsmBiosMonitorBusiness = new FPSMBiosMonitorBusiness( this.DataFactory );
            FPSMBiosInfo fpsmBiosInfo = fpsmBiosMonitorBusiness.GetInformation();
            // Any OSArchitecture other than OS_32_Bits, including unknown values, is reported
            // below as x64.
            MachineInfo machineInfo = new MachineMonitorBusiness( this.DataFactory ).GetInformation();
            DebugInfo debugInfo = new DebugMonitorBusiness( this.DataFactory ).GetInformation();

            //开始获取BIOS版本
            string biosVersion = GetBIOSVersion( );

            //判断OS是64位还是32位
            if (machineInfo.OSArchitecture == CPUArchitecture.OS_32_Bits)
                info.Platform = "x86";
            else
                info.Platform = "x64";

            //开始设置要对象属性
            info.SMBIOSBIOSVersion = biosVersion;
            info.SerialNumber = GetSerialNumber( debugInfo, fpsmBiosInfo );
            info.OS = machineInfo.OSDescription;
            info.SystemDirectory = machineInfo.SystemDirectory;
            info.CurrentUICulture = initialValuesData.GetCurrentUICulture();
            info.InstalledUICulture = initialValuesData.GetInstalledUICulture();
            info.ProgramDataPath = LORRILIA.Core.Util.ProgramDataEvritraPath;
            info.Settings = new SettingsMonitorBusiness( this.DataFactory ).GetInformation();
            info.Product = GetProduct( debugInfo, fpsmBiosInfo );
            info.ChassisTypes = fpsmBiosInfo.ChassisType;
            info.MachineType = fpsmBiosInfo.MachineType;
            info.MachineTypeExtension = fpsmBiosInfo.MachineTypeExtension;
            info.Manufacturer = fpsmBiosInfo.Manufacturer;

            try
            {
                 // A failure while listing processors is handled and leaves LstCPUS at its
                 // default, so the rest of the snapshot is still returned.
                 info.LstCPUS = new ProcessorBusiness().GetInformation();               
            }
            catch ( Exception exception )
            {
                ErrorHandler.getInstance().Handle(exception);
            }

            //检测是否有SIO
            var sysbusi = new SystemMonitorBusiness( this.DataFactory );
            info.hasSIO = sysbusi.HasSuperIO();

            return info;
        }

        #region Bais Information

        /// <summary>
        /// 获取BIOS版本
        /// </summary>
        private string GetBIOSVersion()
        {
            // The data call runs inside ErrorHandler.TryExecute and its result is returned
            // unchanged.
            string result = ErrorHandler.getInstance().TryExecute( () => {
                return initialValuesData.GetBIOSVersion();
            } );
            return result;
        }

        /// <summary>
        /// 获取系统出厂序列号
        /// </summary>
        internal string GetSerialNumber()
        {
            // For callers outside GetInfo, this fetches the debug and SMBIOS results itself, from
            // cache when present, then applies the same rule.
            return GetSerialNumber( new DebugMonitorBusiness( this.DataFactory ).GetInformation(), new FPSMBiosMonitorBusiness( this.DataFactory ).GetInformation() );
        }
        
        private string GetSerialNumber( DebugInfo debug, FPSMBiosInfo fpSMBios )
        {
            // A null or empty debug serial number does not override, so the SMBIOS SN is returned;
            // a non-empty debug value such as "X1" is returned instead.
            if ( string.IsNullOrEmpty( debug.SerialNumber ) )
            {
                return fpSMBios.SN;
                
            }
            else
            {
                return debug.SerialNumber;
            }
        }
        #endregion

        #region Product

        internal string GetProduct()
        {
            return GetProduct( new DebugMonitorBusiness(this.DataFactory).GetInformation(), new FPSMBiosMonitorBusiness( this.DataFactory ).GetInformation() );
        }

        private string GetProduct( DebugInfo debug, FPSMBiosInfo fpSMBiosInfo )
        {
            // Without a non-empty debug product, the name is read through
            // initialValuesData.GetProductInfo, wrapped by ErrorHandler.TryExecute.
            if( string.IsNullOrEmpty( debug.Product ) )
            {
                return GetProductFromWMI();
            }
            else
            {
                return debug.Product;
            }
        }
        
        //Get product name from WMI.
        private string GetProductFromWMI()
        {
            string result = ErrorHandler.getInstance().TryExecute( () => {
                return initialValuesData.GetProductInfo();
            } );
            return result;
        }
        #endregion
    }
}
