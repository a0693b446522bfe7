/*
 * Builds a MemoryInfo snapshot of the machine's memory from SMBIOS device data and decides whether
 * to raise a memory-performance alert. GetInfo first runs the data collector named
 * ALERT_MEMORY_NAME. It then reads BIOS and memory-array data, caps the limits on 32-bit systems
 * and converts each memory device into a PhysicalMemoryInfo with read-failure flags. Last, it
 * totals installed capacity, builds an alert only when that total is below the maximum, and sets
 * the return code. AddDataCollector and RemoveDataCollector manage the collector under that same
 * name, and GetAlerts reads back its recorded entries through EventLogBusiness.
 */
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Diagnostic.DataInterface;
using LORRILIA.Modules.Diagnostic.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using LORRILIA.Core;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal class MemoryMonitorBusiness : MonitorAlertBusiness<MemoryInfo>
    {
        #region const
        private const String CURRENT_THRESHOLD = "\\Memory\\% Committed Bytes In Use>90";
        /// <summary>
        /// Used as the upper bound for both maxMemory and maxSlotMemory when the OS is not 64-bit.
        /// </summary>
        private const long MAXIMUM_MEMORY_VALUE_32_BITS = 4294967296L; //4GB
        private const String ALERT_5X = "AlertMemory5x";
        /// <summary>
        /// Serves both as the sample interval passed to the data collector and as the tolerance in
        /// seconds when GetAlerts decides whether two recorded entries are consecutive.
        /// </summary>
        private const int SAMPLE_INTERVAL_ALERTS = 15;
        private const int MINUTES_WARNING = 180;

        private const String ALERT_MAX_MEMORY_90 = "\\Memory\\% Committed Bytes In Use>90";
        private const String ALERT_MAX_MEMORY_50 = "\\Memory\\% Committed Bytes In Use>50";
        private const String ALERT_MAX_PROCESS_90 = "\\Processor(_Total)\\% Processor Time>90";
        private const String ALERT_MAX_PROCESS_50 = "\\Processor(_Total)\\% Processor Time>50";

        private const String ALERT_ID = "MemoryPerfomance";
        private const String ALERT_TITLE = "AlertMemoryTitle";
        private const String ALERT_INTERVAL = "AlertMemoryInterval";
        /// <summary>
        /// One name ties together the collector that is run, added and removed and the entries that
        /// GetAlerts reads, so changing it affects all of them.
        /// </summary>
        private const String ALERT_MEMORY_NAME = "LORRILIA Memory";
        #endregion
        /// <summary>
        /// Static, so every instance of this class returns the same lock object from GetMyLock.
        /// </summary>
        private static readonly Object memoryLock = new Object();
        private IMemoryData memoryData;

        private DataCollectorBusiness dataCollector;
        public MemoryMonitorBusiness(IDataFactory dataFactory) : base(dataFactory)
        {
            memoryData = dataFactory.GetMemoryData();
            dataCollector = new DataCollectorBusiness(DataFactory);
        }

        protected override Object GetMyLock()
        {
            return memoryLock;
        }

        /// <summary>
        /// Leitura de informações de Memória
        /// </summary>
        /// <returns>MemoryInfo</returns>
        protected override MemoryInfo GetInfo()
        {
            // Prepare memory data for alerts
            dataCollector.RunDataCollector(ALERT_MEMORY_NAME);

            MemoryInfo memoryInfo = new MemoryInfo();
            FPSMBiosInfo fpSMBios = new FPSMBiosMonitorBusiness(DataFactory).GetInformation();
            //If OS is 64 bits, apply a different rule
            bool is64BitsOS = new MachineMonitorBusiness(DataFactory).Is64Bits();         

            memoryInfo.numberOfSlots = fpSMBios.MemoryDevices != null ? fpSMBios.MemoryDevices.Count : 0;
            // MaxMemoryCapacity is multiplied by 1024, so a reading of 8388608 becomes 8589934592,
            // which is compared against the 4 GB byte constant below. A null capacity gives 0.
            memoryInfo.maxMemory = fpSMBios.MaxMemoryCapacity != null ? (long)fpSMBios.MaxMemoryCapacity * 1024 : 0;
            memoryInfo.maxSlotMemory = GetMaxSlotMemory();
           
            if (!is64BitsOS)
            {
                //Linitar o máximo de memória a 4GB
                memoryInfo.maxMemory = MAXIMUM_MEMORY_VALUE_32_BITS > memoryInfo.maxMemory ? memoryInfo.maxMemory : MAXIMUM_MEMORY_VALUE_32_BITS;
                memoryInfo.maxSlotMemory = MAXIMUM_MEMORY_VALUE_32_BITS > memoryInfo.maxSlotMemory ? memoryInfo.maxSlotMemory : MAXIMUM_MEMORY_VALUE_32_BITS;
            }

            try
            {
                // ToList forces the lazy iterator to run inside the try. A null MemoryDevices list
                // or any other failure during conversion is then caught here and leaves an empty
                // list, rather than escaping at a later enumeration.
                memoryInfo.lstPhysicalMemories = ConvertFPSMBios(fpSMBios, memoryInfo.maxSlotMemory).ToList();
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
                memoryInfo.lstPhysicalMemories = new List<PhysicalMemoryInfo>() ;
            }

            // All returns true for an empty list, so with no devices maxMemory becomes 0 and no
            // alert follows. With two onboard chips of 4096 each, maxMemory becomes 8192. This
            // check runs before the zero-capacity filter, so a single empty slot blocks the
            // override.
            if (memoryInfo.lstPhysicalMemories.All(x => x.Onboard && x.Capacity > 0))
            {
                memoryInfo.maxMemory = memoryInfo.lstPhysicalMemories.Sum(x => x.Capacity);
            }

            if (memoryInfo.lstPhysicalMemories.Count > 0)
            {
                // Drops entries with no capacity, such as empty slots, so they are left out of the
                // total and the device list.
                memoryInfo.lstPhysicalMemories = memoryInfo.lstPhysicalMemories.Where(m => m.Capacity > 0).ToList();
            }

            memoryInfo.totalMachineMemory = memoryInfo.lstPhysicalMemories.Sum(d => d.Capacity);

            // An alert is only considered when installed memory is below the maximum the machine
            // accepts, that is, when there is room to add memory.
            if (memoryInfo.totalMachineMemory < memoryInfo.maxMemory)
            {
                memoryInfo.Alert = GetAlerts();
            }

            GetMemoryInfoReturnCode(memoryInfo);
            return memoryInfo;
        }
       
        /// <summary>
        /// Recebe soma das memorias dos slots
        /// </summary>
        /// <returns>Memorias totais dos slots</returns>
        private long GetMaxSlotMemory()
        {
            // The sum is built up per array. If an exception occurs partway through, it is logged
            // and the partial sum so far is returned, or 0 if nothing was added.
            long maxSlotMemoryInBytes = 0;

            IMemoryData memoryData = DataFactory.GetMemoryData();
            IEnumerable<PhysicalMemoryArrayInfo> physicalMemoryArrays = memoryData.GetPhysicalMemoryArrays();

            try
            {
                foreach (var physicalMemoryArray in physicalMemoryArrays)
                {
                    maxSlotMemoryInBytes +=
                        Convert.ToInt64(physicalMemoryArray.MaxCapacity) * 1024;
                }
            }
            catch(Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }

            return maxSlotMemoryInBytes;
        }

        /// <summary>
        /// Returns null when any input is null, when there is no current alert, or when a stored
        /// alert with the same Id has a RemindMeType of 0 or more. The IsNewAlert flag is set on
        /// its own, whenever no stored alert shares the Id, even if the alert is then not returned.
        /// </summary>
        public override Alert GetMainAlert(List<Alert> alerts, MemoryInfo result)
        {
            Alert alert = null;
            
            if (result != null && result.Alert != null && alerts != null)
            {
                if (!alerts.Any(a => a.Id == result.Alert.Id))
                {
                    result.Alert.IsNewAlert = true;
                }

                if (!alerts.Any(a => a.RemindMeType > -1 && a.Id == result.Alert.Id))
                {
                    alert = result.Alert;
                }
            }

            return alert;
        }

        public override CustomFlags GetFlag()
        {
            return CustomFlags.System_ShowMemory;
        }

        /// <summary>
        /// Convert form FPSMBios object to PhysicalMemory object
        /// </summary>
        /// <param name="fpSMBios"></param>
        /// <returns>List of PhysicalMemory</returns>
        private IEnumerable<PhysicalMemoryInfo> ConvertFPSMBios(FPSMBiosInfo fpSMBios, long maxSlotMemory)
        {
            // The pattern matches ROM or FLASH anywhere in the type text, so such devices are
            // skipped without being reported.
            Regex regex = new Regex("ROM|FLASH");
            foreach (FPSMBiosMemoryDevice fpDevice in fpSMBios.MemoryDevices)
            {
                if (fpDevice.MemoryType != null && regex.IsMatch(fpDevice.MemoryType)) //DMI memory type for ROM/FLASH. Attempt if break smbios
                {
                    continue;
                }

                bool onboard = CheckOnboardMemory(fpDevice);
                PhysicalMemoryInfo info = new PhysicalMemoryInfo()
                {
                    Onboard = onboard,
                    BankLabel = fpDevice.BankLocator,
                    Manufacturer = fpDevice.MemoryManufacturer,
                    MemoryType = fpDevice.MemoryType,
                    Speed = fpDevice.Speed ?? 0,
                    Capacity = fpDevice.Size ?? 0,
                    MaxCapacity = !onboard ? maxSlotMemory : fpDevice.Size ?? 0,
                    SerialNumber = fpDevice.SerialNumber,
                    DeviceLocator = fpDevice.DeviceLocator
                };

                // Flags are set before the item is yielded, so every consumer sees a finished
                // return code.
                GetReturnCode(info);

                yield return info;
            }
        }
        
        /// <summary>
        /// Convert form FPSMBios object to PhysicalMemory object
        /// </summary>
        /// <param name="fpSMBios"></param>
        /// <returns>List of PhysicalMemory</returns>
        private IEnumerable<PhysicalMemoryInfo> ConvertFPSMBios(FPSMBiosInfo fpSMBios)
        {
            Regex regex = new Regex("ROM|FLASH");
            foreach (FPSMBiosMemoryDevice fpDevice in fpSMBios.MemoryDevices)
            {
                if (fpDevice.MemoryType != null && regex.IsMatch(fpDevice.MemoryType)) //DMI memory type for ROM/FLASH. Attempt if break smbios
                {
                    continue;
                }

                bool onboard = CheckOnboardMemory(fpDevice);
                var info = new PhysicalMemoryInfo()
                {
                    Onboard = onboard,
                    BankLabel = fpDevice.BankLocator,
                    Manufacturer = fpDevice.MemoryManufacturer,
                    MemoryType = fpDevice.MemoryType,
                    Speed = fpDevice.Speed ?? 0,
                    Capacity = fpDevice.Size ?? 0,
                    MaxCapacity = fpDevice.Size ?? 0,
                    SerialNumber = fpDevice.SerialNumber,
                    DeviceLocator = fpDevice.DeviceLocator
                };

                GetReturnCode(info);
                yield return info;
            }
        }

        private void GetMemoryInfoReturnCode(MemoryInfo memoryInfo)
        {
            // Calls the base implementation, not the override in this class, to decide whether the
            // module was disabled.
            if (!base.IsValid())
            {
                memoryInfo.ReturnCode |= MemoryInfo.MemoryInfoReturnCode.DISABLED_BY_ADMINISTRATOR;
            }

            if (memoryInfo.lstPhysicalMemories.Count > 0)
            {
                // Clears INVALID only when at least one module with capacity remains after
                // filtering. With no modules, whatever INVALID state the return code already had
                // is kept.
                memoryInfo.ReturnCode &= ~MemoryInfo.MemoryInfoReturnCode.INVALID;
            }
        }
      
        /// <summary>
        /// Sets one UNABLE_TO_READ flag for each empty or non-positive field and then always clears
        /// INVALID. A record with nothing readable therefore carries every UNABLE flag but is still
        /// not marked invalid.
        /// </summary>
        private void GetReturnCode(PhysicalMemoryInfo info)
        {
            if (info.BankLabel == null || info.BankLabel.Length == 0) {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_BANKLABEL;
            }
            if (info.Capacity <= 0) {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_CAPACITY;
            }
            if (info.DeviceLocator == null || info.DeviceLocator.Length == 0) {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_DEVICELOCATOR;
            }
            if (info.Manufacturer == null || info.Manufacturer.Length == 0) {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_MANUFACTURER;
            }
            if (info.MemoryType == null || info.MemoryType.Length == 0) {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_MEMORYTYPE;
            }
            if (info.SerialNumber == null || info.SerialNumber.Length == 0) {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_SERIALNUMBER;
            }
            if (info.Speed <= 0) {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_SPEED;
            }

            info.ReturnCode &= ~PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.INVALID;
        }

        private bool CheckOnboardMemory(FPSMBiosMemoryDevice device)
        {
            // A device counts as onboard only if its form factor is one of the three listed values
            // and its size is positive, so an empty soldered position is treated like a regular
            // slot.
            return (StringHelper.Equals(device.FormFactor, "Chip") 
                || StringHelper.Equals(device.FormFactor, "Row of chips") 
                || StringHelper.Equals(device.FormFactor, "Other"))
                && (device.Size ?? 0) > 0;
        }

        public override bool IsValid()
        {
            return false;
        }

        private Alert GetAlerts()
        {
            
            Alert alert = null;
            // Starts from the current time, so the first entry is measured against now plus the
            // interval. Any past timestamp then gives a negative gap and counts as consecutive.
            DateTime dtInicio = DateTime.Now;

            int consecutiveAlerts = 0;
            Boolean showIntervalAlert = false;
            IEnumerable<string> listAlertMemory = new EventLogBusiness(DataFactory).GetEventViewerAlerts(ALERT_MEMORY_NAME);
            foreach (String alertTime in listAlertMemory)
            {
                dtInicio = dtInicio.AddSeconds(SAMPLE_INTERVAL_ALERTS);
                // Each entry is compared with the previous timestamp plus 15 seconds, and the gap
                // must be at most 15 more. For example, entries at 10:00:00 and 10:00:25 give a
                // gap of 10 and count, while 10:00:31 gives 16 and resets the run. A string that
                // Convert.ToDateTime cannot parse throws here.
                TimeSpan gap = Convert.ToDateTime(alertTime) - dtInicio;
                if (gap.TotalSeconds <= SAMPLE_INTERVAL_ALERTS)
                {
                    consecutiveAlerts = consecutiveAlerts + 1;
                }
                else
                {
                    consecutiveAlerts = 0;
                }
                // Twelve consecutive entries in a row mark the interval variant and stop the scan
                // early.
                if (consecutiveAlerts >= 12)
                {
                    showIntervalAlert = true;
                    break;
                }
                dtInicio = Convert.ToDateTime(alertTime);
            }
            // The alert depends only on there being at least five entries in total; the
            // consecutive run only changes the description.
            if (listAlertMemory.Count() >= 5)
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
                if (showIntervalAlert == true)
                {
                    // The description becomes a comma-separated token list, for example
                    // AlertMemory5x,AlertMemoryInterval.
                    alert.Description += "," + ALERT_INTERVAL;
                }
            }
            
            return alert;
        }
        
        public void AddDataCollector(Boolean start)
        {          
           if(dataCollector != null)
            {
               // Registers the collector with the 90 percent committed-bytes threshold and the
               // shared sample interval. The start flag is passed through unchanged.
               dataCollector.AddDataCollector(ALERT_MEMORY_NAME, ALERT_MAX_MEMORY_90, SAMPLE_INTERVAL_ALERTS, start);
            }
        }
        
        public void RemoveDataCollector()
        {
            if (dataCollector != null)
            {
                // Removes the collector by the same name that it was added and run under.
                dataCollector.RemoveDataCollector(ALERT_MEMORY_NAME);
            }
        }
    }
}
