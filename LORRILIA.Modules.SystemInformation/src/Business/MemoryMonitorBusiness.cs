/*
 * Builds a MemoryInfo snapshot of the installed RAM and decides whether to raise a memory alert.
 * GetInfo first runs the data collector registered under ALERT_MEMORY_NAME, then reads the SMBIOS
 * memory devices and the 32/64-bit flag. It converts each device into a PhysicalMemoryInfo
 * carrying per-field return-code flags, then compares the installed capacity against the maximum.
 * When installed memory falls short, GetAlerts counts the event-log entries filed under that same
 * collector name to build the alert, and GetMainAlert later decides whether that alert is new or
 * suppressed. AddDataCollector and RemoveDataCollector manage the same named collector, so the
 * name must stay identical across all of these paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORRILIA.Modules.SystemInformation.Enumeration;
using LORRILIA.Modules.SystemInformation.Entity;
using System.Text.RegularExpressions;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using System.Xml.Serialization;
using System.Management;
using System.Security.Cryptography;
using Microsoft.Win32;
using LORRILIA.Core;
using LORRILIA.Modules.SystemInformation.DataInterface;
using System.Reflection;


namespace LORRILIA.Modules.SystemInformation.Business
{
    class MemoryMonitorBusiness : MonitorAlertBusiness<MemoryInfo>
    {

        #region Public Methods

        /// <summary>
        /// _dataCollector is built on the base DataFactory and is shared by GetInfo,
        /// AddDataCollector and RemoveDataCollector; the last two do nothing when it is null.
        /// </summary>
        public MemoryMonitorBusiness(IDataFactory dataFactory) : base (dataFactory)
        {
            memoryData = dataFactory.GetMemoryData();
            _dataCollector = new DataCollectorBusiness(DataFactory);
        }

        /// <summary>
        /// memoryLock is static, so every instance of this class hands back the same lock object.
        /// </summary>
        protected override object GetMyLock()
        {
            return memoryLock;
        }
        
        protected override MemoryInfo GetInfo()
        {
            // Runs the collector named ALERT_MEMORY_NAME before anything else; GetAlerts later
            // reads event-log alerts filed under this same name.
            _dataCollector.RunDataCollector(ALERT_MEMORY_NAME);
            MemoryInfo memoryInfo = new MemoryInfo();

            FPSMBiosInfo fpSMBios = new FPSMBiosMonitorBusiness(DataFactory).GetInformation();
            bool is64Bits = new MachineMonitorBusiness(DataFactory).Is64Bits();

            // A null device list counts as zero slots here, but ConvertFPSMBios would throw on it,
            // and the try below turns that into an empty list.
            memoryInfo.numberOfSlots = fpSMBios.MemoryDevices != null ? fpSMBios.MemoryDevices.Count : 0;
            // A missing MaxMemoryCapacity yields 0, and then the installed total can never be
            // below it, so no alert is raised.
            memoryInfo.maxMemory = (fpSMBios.MaxMemoryCapacity ?? 0) * 1024;
            memoryInfo.maxSlotMemory = GetMaxSlotMemory();

            // Caps both values at 4294967296 (2^32); for example, a maxMemory of 8589934592 on a
            // 32-bit system becomes 4294967296, while 2147483648 stays unchanged.
            if (!is64Bits)
            {
                // En Sistemas de 32 bits el Maximo es 4Gb
                memoryInfo.maxMemory = ((MAXIMUM_MEMORY_VALUE_32_BITS > memoryInfo.maxMemory) ? memoryInfo.maxMemory : MAXIMUM_MEMORY_VALUE_32_BITS);
                memoryInfo.maxSlotMemory = ((MAXIMUM_MEMORY_VALUE_32_BITS > memoryInfo.maxSlotMemory) ? memoryInfo.maxSlotMemory : MAXIMUM_MEMORY_VALUE_32_BITS);
            }

            try
            {
                // ConvertFPSMBios is a lazy iterator, so its body, including the loop over
                // MemoryDevices, only runs inside ToList here; any exception thrown there is
                // caught below and leaves an empty list.
                memoryInfo.lstPhysicalMemories = ConvertFPSMBios(fpSMBios, memoryInfo.maxSlotMemory).ToList<PhysicalMemoryInfo>();
            }
            catch (Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
                memoryInfo.lstPhysicalMemories = new List<PhysicalMemoryInfo>();
            }

            //Se agrega la condición de que sean mayores a 0, ya que una slot vacia se identifica como onboard y la capacidad es 0
            if (memoryInfo.lstPhysicalMemories.All(x => x.Onboard == true && x.Capacity >0))
            {
                // Runs only when every entry is onboard with positive capacity, so the maximum
                // becomes what is soldered on; for example, two entries of 4096 give 8192. An
                // empty list also satisfies All, which makes maxMemory 0.
                memoryInfo.maxMemory = memoryInfo.lstPhysicalMemories.Sum(x => x.Capacity);
            }

            if (memoryInfo.lstPhysicalMemories.Count > 0)
            {
                //Traer solo las memorias instladas, los slots nulos se filtran por la capacidad ya que esta regresa null
                memoryInfo.lstPhysicalMemories = memoryInfo.lstPhysicalMemories.Where(m => m.Capacity > 0).ToList();
            }

            // Sum over an empty list is 0, so a machine with no readable modules reports 0
            // installed.
            memoryInfo.totalMachineMemory = memoryInfo.lstPhysicalMemories.Sum(d => d.Capacity);

            // Se muestra la alerta si la memoria RAM es menor a la máxima posible.
            if (memoryInfo.totalMachineMemory < memoryInfo.maxMemory)
            {
                // Reached only when installed memory is below the maximum; GetAlerts can still
                // return null if fewer than five event-log entries exist.
                memoryInfo.Alert = GetAlerts();
            }

            // Runs last so the disabled flag and the mask see the final, filtered module list.
            GetMemoryInfoReturnCode( memoryInfo );

            return memoryInfo;
        }

        private long GetMaxSlotMemory()
        {
            long capacity = 0;
            IMemoryData memoryData = this.DataFactory.GetMemoryData();
            IEnumerable<Entity.PhysicalMemoryArrayInfo> mem = memoryData.GetPhysicalMemoryArrays();
            try
            {
                // Adds each physical memory array's MaxCapacity scaled by 1024. A value
                // Convert.ToInt64 cannot convert stops the loop, and the sum of the arrays before
                // it is returned, or 0 if the first one fails.
                foreach (var s in mem)
                {
                    capacity += Convert.ToInt64(s.MaxCapacity) * 1024;
                }
            }
            catch (Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
            }
            return capacity;
        }        

        public override Alert GetMainAlert(List<Alert> alerts, MemoryInfo result)
        {
            Alert mainAlert = null;

            // Returns null when any input is null or GetInfo produced no alert.
            if (result != null && result.Alert != null && alerts != null)
            {
                //Alerta requerida
                if (!alerts.Any(a => a.Id == result.Alert.Id))
                {
                    // The alert counts as new when no existing alert shares its Id.
                    result.Alert.IsNewAlert = true;
                }

                // The alert is suppressed when an existing alert with the same Id has RemindMeType
                // above -1. For example, an existing entry with that Id and RemindMeType -1 leaves
                // it returned but not new, while RemindMeType 0 makes the result null.
                if (!alerts.Any(a => a.RemindMeType > -1 && a.Id == result.Alert.Id))
                {
                    mainAlert = result.Alert;
                }

            }
            return mainAlert;
        }

        #endregion

        #region Protected Methods

        public override CustomFlagsEnum GetFlag()
        {
            return CustomFlagsEnum.System_ShowMemory;
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Converts SMBIOS memory devices into PhysicalMemoryInfo items. The regex is unanchored
        /// and case-sensitive, so ROM or FLASH anywhere in MemoryType excludes a device, while
        /// lowercase spellings do not.
        /// </summary>
        private IEnumerable<PhysicalMemoryInfo> ConvertFPSMBios(FPSMBiosInfo fpSMBios, long maxSlotMemory)
        {
            //Se filtran de esta forma porque algunas maquinas reportan el atributo MemoryType erroneamente

            Regex invalidMemoryType = new Regex("ROM|FLASH");

            foreach (var device in fpSMBios.MemoryDevices)
            {
                if (device.MemoryType != null && invalidMemoryType.IsMatch(device.MemoryType))
                {
                    continue;
                }

                bool onboard = CheckOnboardMemory(device);

                PhysicalMemoryInfo info = new PhysicalMemoryInfo();

                info.Onboard = onboard;
                info.BankLabel = device.BankLocator;
                info.Manufacturer = device.MemoryManufacturer;
                info.MemoryType = device.MemoryType;
                info.Speed = device.Speed ?? 0;
                info.Capacity = device.Size ?? 0;
                // For example, an onboard device of 2048 gets MaxCapacity 2048, while a socketed
                // device gets maxSlotMemory whatever its own size.
                info.MaxCapacity = onboard == true ? device.Size ?? 0 : maxSlotMemory;
                info.SerialNumber = device.SerialNumber;
                info.DeviceLocator = device.DeviceLocator;

                // Flags are set before yield, so each item the caller receives is already
                // complete.
                GetReturnCode( info );

                yield return info;
            }
        }


        /// <summary>
        /// Same conversion without a slot maximum: MaxCapacity is the device's own size, or 0 when
        /// unknown.
        /// </summary>
        private IEnumerable<PhysicalMemoryInfo> ConvertFPSMBios(FPSMBiosInfo fpSMBios)
        {
            //Se filtran de esta forma porque algunas maquinas reportan el atributo MemoryType erroneamente

            Regex invalidMemoryType = new Regex("ROM|FLASH");

            foreach (var device in fpSMBios.MemoryDevices)
            {
                if (device.MemoryType != null && invalidMemoryType.IsMatch(device.MemoryType))
                {
                    continue;
                }

                bool onboard = CheckOnboardMemory(device);

                PhysicalMemoryInfo info = new PhysicalMemoryInfo();

                info.Onboard = onboard;
                info.BankLabel = device.BankLocator;
                info.Manufacturer = device.MemoryManufacturer;
                info.MemoryType = device.MemoryType;
                info.Speed = device.Speed ?? 0;
                info.Capacity = device.Size ?? 0;
                info.MaxCapacity = device.Size ?? 0;
                info.SerialNumber = device.SerialNumber;
                info.DeviceLocator = device.DeviceLocator;

                GetReturnCode( info );

                yield return info;
            }
        }

        private void GetMemoryInfoReturnCode(MemoryInfo memoryInfo)
        {
            // Calls base.IsValid, not the override below, so this flag follows the base class's
            // answer.
            if ( !base.IsValid() )
            {
                memoryInfo.ReturnCode |= MemoryInfo.MemoryInfoReturnCode.DISABLED_BY_ADMINISTRATOR;
            }

            if ( memoryInfo.lstPhysicalMemories.Count > 0 )
            {
                // Only when at least one module remains is the code ANDed with
                // LORRILIA_API_REVERSE_INVALID, clearing every bit that mask lacks; with no
                // modules the code is left as set above.
                memoryInfo.ReturnCode &= (MemoryInfo.MemoryInfoReturnCode)UtilsEnum.LORRILIA_API_REVERSE_INVALID;
            }
        }

        
        /// <summary>
        /// Each missing field ORs in its own UNABLE_TO_READ flag, so one module can carry several
        /// flags. Null and empty strings count alike, and numbers at or below zero count as unread.
        /// </summary>
        private void GetReturnCode( PhysicalMemoryInfo info )
        {
            // BankLabel
            if ( null == info.BankLabel || info.BankLabel.Length == 0 )
            {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_BANKLABEL;
            }

            // Capacity
            if ( info.Capacity <= 0 )
            {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_CAPACITY;
            }

            // DeviceLocator
            if ( null == info.DeviceLocator || info.DeviceLocator.Length == 0 )
            {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_DEVICELOCATOR;
            }

            // Manufacturer
            if ( null == info.Manufacturer || info.Manufacturer.Length == 0 )
            {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_MANUFACTURER;
            }

            // MemoryType
            if ( null == info.MemoryType || info.MemoryType.Length == 0 )
            {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_MEMORYTYPE;
            }

            // SerialNumber
            if ( null == info.SerialNumber || info.SerialNumber.Length == 0 )
            {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_SERIALNUMBER;
            }

            // Speed
            if ( info.Speed <= 0 )
            {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_SPEED;
            }

            // The mask is applied only after every flag is set, so it filters all of them.
            info.ReturnCode &= (PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode)UtilsEnum.LORRILIA_API_REVERSE_INVALID;
        }

        /// <summary>
        /// Treats a device as onboard only when its FormFactor is Chip, Row of chips or Other and
        /// it reports a positive size; such a form with Size null or 0 returns false.
        /// </summary>
        private bool CheckOnboardMemory(FPSMBiosMemoryDevice device)
        {
            if (StringHelper.Equals(device.FormFactor, "Chip") || StringHelper.Equals(device.FormFactor, "Row of chips") || StringHelper.Equals(device.FormFactor, "Other"))
            {
                return (device.Size ?? 0) > 0;
            }

            return false;
        }

        public override bool IsValid()
        {
            // This override answers false unconditionally; GetMemoryInfoReturnCode consults
            // base.IsValid instead.
            return false;
        }

        private static readonly object memoryLock = new object();
        #region Constants

        //Se agregó en enero 2014, cuando los discos llegaban a lectura de 4TB, en sistemas de 32 bits esta información se muestra incorrecta
        private const long MAXIMUM_MEMORY_VALUE_32_BITS = 4294967296L;

        /// <summary>
        /// Used both as the sample interval given to AddDataCollector and as the seconds window
        /// GetAlerts uses when comparing consecutive event dates.
        /// </summary>
        private const  int SAMPLE_INTERVAL_ALERTS = 15;
        private const int MINUTES_WARNING = 180;
        private const string ALERT_MAX_MEMORY_90 = "\\Memory\\% Committed Bytes In Use>90";
        private const string ALERT_MAX_MEMORY_50 = "\\Memory\\% Committed Bytes In Use>50";
        private const string ALERT_MAX_PROCESS_90 = "\\Processor(_Total)\\% Processor Time>90";
        private const string ALERT_MAX_PROCESS_50 = "\\Processor(_Total)\\% Processor Time>50";
        /// <summary>
        /// The threshold sent with the collector is the committed-bytes-in-use counter above 90.
        /// </summary>
        private const string CURRENT_THRESHOLD = "\\Memory\\% Committed Bytes In Use>90";
        private const string ALERT_5X = "AlertMemory5x";
        private const string ALERT_ID = "MemoryPerfomance";
        private const string ALERT_TITLE = "AlertMemoryTitle";
        private const string ALERT_INTERVAL = "AlertMemoryInterval";
        /// <summary>
        /// The collector is run, registered and removed under this name, and the event log is
        /// queried by it, so all of these must use the same value.
        /// </summary>
        private const string ALERT_MEMORY_NAME = "LORRILIA Memory";

        #endregion


        private IMemoryData memoryData;
        private DataCollectorBusiness _dataCollector;

        #endregion

        #region Alerts

        private Alert GetAlerts()
        {
            Alert alert = null;

            //ERROR_BITACORA_EVENTOS esta forma desactualizada de mostrar las alertas por el baseline              

            IEnumerable<string> lstAlertsDates;

            // Starts at the current time; each step compares an entry with the previous entry plus
            // 15 seconds.
            DateTime baseline = DateTime.Now;
            TimeSpan diferenceTimes;
            int counterAlertsSame5Min = 0;
            bool thereWereSimilarAlerts = false;

            lstAlertsDates = new EventLogBusiness(DataFactory).GetEventViewerAlerts(ALERT_MEMORY_NAME);

            foreach (string alertDate in lstAlertsDates)
            {
                baseline = baseline.AddSeconds(SAMPLE_INTERVAL_ALERTS);
                // The difference is the entry minus (previous + 15 s), so an entry counts when it
                // falls at most 30 seconds after the previous one. For example, entries 20 s apart
                // give 5 s and count, while entries 40 s apart give 25 s and reset the counter.
                // Convert.ToDateTime throws on text it cannot parse, and nothing here catches
                // that.
                diferenceTimes = Convert.ToDateTime(alertDate) - baseline;

                if (diferenceTimes.TotalSeconds <= SAMPLE_INTERVAL_ALERTS)
                    counterAlertsSame5Min++;
                else
                    counterAlertsSame5Min = 0;

                // Twelve consecutive close entries set the interval flag and end the scan early.
                if (counterAlertsSame5Min >= 12)
                {
                    thereWereSimilarAlerts = true;
                    break;
                }

                baseline = Convert.ToDateTime(alertDate);
            }

            // Whether the alert exists depends only on the total entry count (at least five),
            // whatever their spacing; the interval flag only extends the description.
            if (lstAlertsDates.Count() >= 5)
            {
                alert = new Alert();

                alert.Id = ALERT_ID;
                alert.Title = ALERT_TITLE;
                alert.Description = "";
                alert.Category = "MemoryPerformance";
                alert.Type = "NonCritical";
                alert.Module = "memoryScreen";
                alert.Menu = "system";
                alert.ImgToken = "memoryAlert";
                alert.TargetPipe = null;
                alert.Ignored = false;
                alert.Visible = true;

                alert.Description = ALERT_5X;

                if (thereWereSimilarAlerts)
                {
                    // The description becomes the comma-joined keys
                    // AlertMemory5x,AlertMemoryInterval.
                    alert.Description += "," + ALERT_INTERVAL;
                }
            }

            return alert;
        }

        #endregion        

        #region DataCollector

        public void AddDataCollector(bool start)
        {
            if (_dataCollector != null)
            {
                // Registers the collector with the committed-bytes threshold and the 15-second
                // interval, passing start through unchanged.
                _dataCollector.AddDataCollector(ALERT_MEMORY_NAME, CURRENT_THRESHOLD, SAMPLE_INTERVAL_ALERTS, start);
            }
        }

        public void RemoveDataCollector()
        {
            if(_dataCollector!=null)
            {
                _dataCollector.RemoveDataCollector(ALERT_MEMORY_NAME);
            }
        }

        #endregion
    }
}
