/*
 * Assembles an InitialValuesInfo snapshot of platform, OS, firmware, culture, settings and
 * processor details by calling several other monitor businesses built on the same data factory.
 * GetInfo first queries the BIOS, machine and debug monitors and then derives fields from their
 * results. For the serial number and the product, a value from the debug monitor wins over the
 * BIOS or WMI value. The internal GetSerialNumber and GetProduct overloads repeat those lookups on
 * their own for callers that need only one value.
 */
using System;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Diagnostic.DataInterface;
using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal class InitialValuesMonitorBusiness : MonitorBusiness<InitialValuesInfo>
    {
        #region Fields
        /// <summary>
        /// Static, so every instance hands the base class the same lock object through GetMyLock.
        /// </summary>
        private static object initialValuesLock = new object();

        private IInitialValuesData initialValuesData;
        #endregion

        #region Constructor
        public InitialValuesMonitorBusiness(IDataFactory dataFactory)
            : base(dataFactory)
        {
            // Kept for the BIOS version, UI culture and product queries used below.
            this.initialValuesData = dataFactory.GetInitialValuesData();
        }
        #endregion

        #region Protected Methods
        protected override object GetMyLock()
        {
            return InitialValuesMonitorBusiness.initialValuesLock;
        }

        protected override InitialValuesInfo GetInfo()
        {
            InitialValuesInfo initialValues = new InitialValuesInfo();
            FPSMBiosMonitorBusiness biosMonBll = new FPSMBiosMonitorBusiness(DataFactory);

            FPSMBiosInfo bios = biosMonBll.GetInformation();
            MachineInfo machine = new MachineMonitorBusiness(DataFactory).GetInformation();
            DebugInfo debug = new DebugMonitorBusiness(DataFactory).GetInformation();
            string BIOSVersion = GetBIOSVersion();

            // Any architecture other than OS_32_Bits, including a value not listed in the check,
            // is reported as x64.
            if (machine.OSArchitecture == CPUArchitecture.OS_32_Bits)
            {
                initialValues.Platform = "x86";
            }
            else
            {
                initialValues.Platform = "x64";
            }

            initialValues.SMBIOSBIOSVersion = BIOSVersion;
            // A serial from the debug monitor wins, and the BIOS SN is used only when the debug
            // value is null or empty.
            initialValues.SerialNumber = GetSerialNumber(debug, bios);
            initialValues.OS = machine.OSDescription;
            initialValues.SystemDirectory = machine.SystemDirectory;
            initialValues.CurrentUICulture = this.initialValuesData.GetCurrentUICulture();
            initialValues.InstalledUICulture = this.initialValuesData.GetInstalledUICulture();
            initialValues.ProgramDataPath = Util.ProgramDataEvritraPath;
            initialValues.Settings = new SettingsMonitorBusiness(DataFactory).GetInformation();
            initialValues.Product = GetProduct(debug, bios);
            initialValues.ChassisTypes = bios.ChassisType;
            initialValues.MachineType = bios.MachineType;
            initialValues.MachineTypeExtension = bios.MachineTypeExtension;
            initialValues.Manufacturer = bios.Manufacturer;
            // A failure while reading processors goes to the error handler, so the rest of the
            // snapshot is still returned with LstCPUS left unset.
            try
            {
                initialValues.LstCPUS = (new ProcessorBusiness()).GetInformation();
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
            SystemMonitorBusiness system=new SystemMonitorBusiness(DataFactory);
            initialValues.hasSIO = system.HasSuperIO();

            return initialValues;
        }

        private string GetBIOSVersion()
        {
            // TryExecute wraps the data call so that a failure goes through the shared error
            // handler instead of escaping GetInfo.
            return ErrorHandler.getInstance().TryExecute<string>(delegate ()
            {
                return this.initialValuesData.GetBIOSVersion();
            });
        }

        /// <summary>
        /// Creates new debug and BIOS monitors on each call, so it repeats those lookups rather
        /// than reusing a GetInfo result.
        /// </summary>
        internal string GetSerialNumber()
        {
            return GetSerialNumber(new DebugMonitorBusiness(DataFactory).GetInformation(), new FPSMBiosMonitorBusiness(DataFactory).GetInformation());
        }

        private string GetSerialNumber(DebugInfo debug, FPSMBiosInfo fpSMBios)
        {
            if (string.IsNullOrEmpty(debug.SerialNumber))
            {
                return fpSMBios.SN;
            }
            else
            {
                return debug.SerialNumber;
            }
        }

        internal string GetProduct()
        {
            return GetProduct(new DebugMonitorBusiness(DataFactory).GetInformation(), new FPSMBiosMonitorBusiness(DataFactory).GetInformation());
        }

        /// <summary>
        /// Example: a debug product that is an empty string falls through to the WMI product query,
        /// and any non-empty debug product is returned as it is.
        /// </summary>
        private string GetProduct(DebugInfo debug, FPSMBiosInfo fpSMBios)
        {
            if (string.IsNullOrEmpty(debug.Product))
            {
                return GetProductFromWMI();
            }
            else
            {
                return debug.Product;
            }
        }

        /// <summary>
        /// Like GetBIOSVersion, this routes any exception from the data layer through the error
        /// handler's TryExecute.
        /// </summary>
        private string GetProductFromWMI()
        {
            return ErrorHandler.getInstance().TryExecute<string>(delegate ()
            {
                return this.initialValuesData.GetProductInfo();
            });
        }
        #endregion
    }
}
