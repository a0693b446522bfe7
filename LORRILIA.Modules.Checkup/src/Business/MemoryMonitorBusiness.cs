/*
 * Builds a MemoryInfo snapshot of installed RAM from SMBIOS memory devices and the physical memory
 * arrays, and raises a memory-performance alert from event log entries. GetInfo drives the flow.
 * It makes sure the data collector named ALERT_MEMORY_NAME is running and reads SMBIOS data and
 * machine bitness through sibling business classes. It then turns each device that is not ROM or
 * FLASH into a PhysicalMemoryInfo with per-field read-failure flags, and derives maxMemory,
 * totalMachineMemory and the return code. GetAlerts is consulted only when installed memory is
 * below the computed maximum, and GetMainAlert decides whether that alert is new and whether to
 * surface it. AddDataCollector and RemoveDataCollector manage the same named collector that
 * GetInfo starts.
 */
using LORRILIA.Core.Alerts;
using LORRILIA.Modules.Checkup.DataInterface;
using LORRILIA.Modules.Checkup.Entity;
using LORRILIA.Modules.Checkup.Entity.Attribute;
using System;
using System.Collections.Generic;
using System.Linq;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Checkup.Aspect;
using System.Text.RegularExpressions;
using System.Collections;

namespace LORRILIA.Modules.Checkup.Business
{
    [CanExecute]
    [LogAspect]
    internal class MemoryMonitorBusiness : MonitorAlertBusiness<MemoryInfo>
    {
        /// <summary>
        /// Static, so every instance hands the same lock object to the base class through
        /// GetMyLock.
        /// </summary>
        private static Object memoryLock = new object();
        /// <summary>
        /// 2^32 bytes (4 GiB); on a 32-bit machine GetInfo caps both maxMemory and maxSlotMemory at
        /// this value.
        /// </summary>
        private const long MAXIMUM_MEMORY_VALUE_32_BITS = 4294967296;
        private const int SAMPLE_INTERVAL_ALERTS = 15;// Sample interval alert memory usage
        /// <summary>
        /// Divided by SAMPLE_INTERVAL_ALERTS in GetAlerts: 180 / 15 = 12 consecutive closely spaced
        /// events are needed to set the interval flag.
        /// </summary>
        private const int MINUTES_WARNING = 180;
        
        private const string ALERT_MAX_MEMORY_90 = "\\Memory\\% Committed Bytes In Use>90";
        private const string ALERT_MAX_MEMORY_50 = "\\Memory\\% Committed Bytes In Use>50";
        private const string ALERT_MAX_PROCESS_90 = "\\Processor(_Total)\\% Processor Time>90";
        private const string ALERT_MAX_PROCESS_50 = "\\Processor(_Total)\\% Processor Time>50";
        /// <summary>
        /// Windows performance counter path plus a threshold, handed to the data collector by
        /// AddDataCollector; it is the same text as ALERT_MAX_MEMORY_90.
        /// </summary>
        private const string CURRENT_THRESHOLD = "\\Memory\\% Committed Bytes In Use>90";
        private const string ALERT_5X = "AlertMemory5x";
        private const string ALERT_ID = "MemoryPerfomance";
        private const string ALERT_TITLE = "AlertMemoryTitle";
        private const string ALERT_INTERVAL = "AlertMemoryInterval"; 
        private const string ALERT_MEMORY_NAME = "LORRILIA Memory";
        private IMemoryData memoryData;
        private DataCollectorBusiness dataCollector;

        public MemoryMonitorBusiness(IDataFactory dataFactory) : base(dataFactory)
        {
            memoryData = dataFactory.GetMemoryData();
            // One collector instance per monitor; GetInfo, AddDataCollector and
            // RemoveDataCollector all act on it.
            dataCollector = new DataCollectorBusiness(DataFactory);
        }

        /// <summary>
        /// Gets the memoryLock
        /// </summary>
        protected override object GetMyLock()
        {
            return memoryLock;
        }

        /// <summary>
        /// Get the memory information
        /// </summary>
        /// <returns>MemoryInfo object with memory information</returns>
        protected override MemoryInfo GetInfo()
        {
            //verify and start DataCollector
            dataCollector.RunDataCollector(ALERT_MEMORY_NAME);            

            MemoryInfo result = new MemoryInfo();

            // Fresh sibling business objects are built from the same factory on every call.
            FPSMBiosInfo fpSMBios = new FPSMBiosMonitorBusiness(DataFactory).GetInformation();
            bool is64Bits = new MachineMonitorBusiness(DataFactory).Is64Bits();

            // A null device list gives 0 slots here instead of throwing.
            result.numberOfSlots = fpSMBios.MemoryDevices != null ? fpSMBios.MemoryDevices.Count : 0;
            // A missing capacity gives 0; otherwise KB times 1024, e.g. 16777216 KB becomes
            // 17179869184 bytes.
            result.maxMemory = (fpSMBios.MaxMemoryCapacity ?? 0) * 1024;  //from KB to Bytes
            result.maxSlotMemory = GetMaxSlotMemory();
            if(!is64Bits)
            {
                // Takes the smaller of the reported value and 4 GiB: a reported 8 GiB is cut to
                // 4294967296, while 2 GiB stays as is.
                result.maxMemory = (MAXIMUM_MEMORY_VALUE_32_BITS > result.maxMemory) ? result.maxMemory : MAXIMUM_MEMORY_VALUE_32_BITS;
                result.maxSlotMemory = (MAXIMUM_MEMORY_VALUE_32_BITS > result.maxSlotMemory) ? result.maxSlotMemory : MAXIMUM_MEMORY_VALUE_32_BITS;
            }

            try
            {
                // ToList forces the lazy iterator inside the try, so exceptions raised during
                // conversion are caught below, such as the foreach throwing on a null
                // MemoryDevices.
                result.lstPhysicalMemories = ConvertFPSMBios(fpSMBios, result.maxSlotMemory).ToList();
            }
            catch(Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);                
                result.lstPhysicalMemories = new List<PhysicalMemoryInfo>();
            }

            // When every listed module is onboard with a nonzero size, the maximum becomes the sum
            // of their capacities. An empty list also satisfies All, so maxMemory becomes 0 and
            // the alert check below is skipped.
            if (result.lstPhysicalMemories.All(x => x.Onboard && x.Capacity > 0))
            {
                result.maxMemory = result.lstPhysicalMemories.Sum(x => x.Capacity);
            }
            
            if (result.lstPhysicalMemories.Count > 0)
            {
                // Drops entries whose Size was null or 0 before totaling; those entries already
                // carry UNABLE_TO_READ_CAPACITY from GetReturnCode.
                result.lstPhysicalMemories = result.lstPhysicalMemories.Where(m => m.Capacity > 0).ToList();
            }

            result.totalMachineMemory = result.lstPhysicalMemories.Sum(d => d.Capacity);

            // Alerts are looked up only when installed capacity is below maxMemory; otherwise
            // result.Alert stays unset.
            if (result.totalMachineMemory < result.maxMemory)
            {
                result.Alert = GetAlerts();
            }

            // Runs after the list is final, because the mask it applies depends on whether the
            // list is empty.
            GetMemoryInfoReturnCode(result);

            return result;
        }

        /// <summary>
        /// Gets the max Slot Memory
        /// </summary>
        private long GetMaxSlotMemory()
        {
            long maxMemory = 0;
            IMemoryData memoryData = DataFactory.GetMemoryData();
            IEnumerable<PhysicalMemoryArrayInfo> arrays = memoryData.GetPhysicalMemoryArrays();
            try
            {
                // Sums MaxCapacity of every physical memory array, converted from KB to bytes,
                // e.g. two arrays of 33554432 KB give 68719476736 bytes. An exception while
                // iterating or converting is handled, and the sum accumulated so far is returned.
                foreach (PhysicalMemoryArrayInfo item in arrays)
                {
                    maxMemory += Convert.ToInt64(item.MaxCapacity) * 1024;
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }

            return maxMemory;
        }

        public override Alert GetMainAlert(List<Alert> alerts, MemoryInfo result)
        {
            // Returns result.Alert only when no entry in alerts with the same Id has RemindMeType
            // above -1, and marks it IsNewAlert when no entry shares its Id at all. Returns null
            // when alerts, result or result.Alert is null.
            Alert resultAlert = null;

            if (result != null && result.Alert != null && alerts != null)
            {
                if (!alerts.Any(a => a.Id == result.Alert.Id))
                {
                    result.Alert.IsNewAlert = true;
                }
                if (!alerts.Any(a => a.RemindMeType > -1 && a.Id == result.Alert.Id))
                {
                    resultAlert = result.Alert;
                }
            }

            return resultAlert;
        }

        /// <summary>
        /// Gets the CustomFlags object to be the main alert
        /// </summary>
        public override CustomFlags GetFlag()
        {
            return CustomFlags.System_ShowMemory;
        }

        /// <summary>
        /// Converts the FPSMBios object in a list of PhysicalMemoryInfo
        /// </summary>
        private IEnumerable<PhysicalMemoryInfo> ConvertFPSMBios(FPSMBiosInfo fpSMBios, long maxSlotMemory)
        {
            // Case-sensitive substring match: "DDR4" passes, while "FLASH" or "EPROM" (which
            // contains ROM) is excluded. A null MemoryType is kept.
            var excludedTypes = new System.Text.RegularExpressions.Regex("ROM|FLASH");

            // Lazy iterator: nothing here runs until the caller enumerates, and a null
            // MemoryDevices throws only at that point.
            foreach (var bios in fpSMBios.MemoryDevices)
            {
                if (bios.MemoryType == null || !excludedTypes.IsMatch(bios.MemoryType))
                {
                    bool isOnboard = CheckOnboardMemory(bios);

                    // Slot modules get the per-slot maximum passed in as MaxCapacity, while
                    // onboard modules are capped at their own size.
                    PhysicalMemoryInfo result = new PhysicalMemoryInfo
                    {
                        Onboard = isOnboard,
                        BankLabel = bios.BankLocator,
                        Manufacturer = bios.MemoryManufacturer,
                        MemoryType = bios.MemoryType,
                        Speed = bios.Speed ?? 0,
                        Capacity = bios.Size ?? 0,
                        MaxCapacity = !isOnboard ? maxSlotMemory : (bios.Size ?? 0),
                        SerialNumber = bios.SerialNumber,
                        DeviceLocator = bios.DeviceLocator
                    };

                    // Flags are set before the object is yielded, so callers receive it with its
                    // return code already filled.
                    GetReturnCode(result);

                    yield return result;
                }
            }
        }

        /// <summary>
        /// Converts the FPSMBios object in a list of PhysicalMemoryInfo,
        /// using the size of each device as its max capacity
        /// </summary>
        private IEnumerable<PhysicalMemoryInfo> ConvertFPSMBios(FPSMBiosInfo fpSMBios)
        {
            // Same filter and mapping as the overload above, except that MaxCapacity is the
            // device's own size for every module, onboard or not.
            var excludedTypes = new System.Text.RegularExpressions.Regex("ROM|FLASH");

            foreach (var bios in fpSMBios.MemoryDevices)
            {
                if (bios.MemoryType == null || !excludedTypes.IsMatch(bios.MemoryType))
                {
                    bool isOnboard = CheckOnboardMemory(bios);

                    PhysicalMemoryInfo result = new PhysicalMemoryInfo
                    {
                        Onboard = isOnboard,
                        BankLabel = bios.BankLocator,
                        Manufacturer = bios.MemoryManufacturer,
                        MemoryType = bios.MemoryType,
                        Speed = bios.Speed ?? 0,
                        Capacity = bios.Size ?? 0,
                        MaxCapacity = bios.Size ?? 0,
                        SerialNumber = bios.SerialNumber,
                        DeviceLocator = bios.DeviceLocator
                    };

                    GetReturnCode(result);

                    yield return result;
                }
            }
        }

        /// <summary>
        /// Find the return code for a MemoryInfo
        /// </summary>
        private void GetMemoryInfoReturnCode(MemoryInfo memoryInfo)
        {
            // Calls the base implementation, not the override below that always returns false.
            if (!base.IsValid())
            {
                memoryInfo.ReturnCode |= MemoryInfo.MemoryInfoReturnCode.DISABLED_BY_ADMINISTRATOR;
            }

            if (memoryInfo.lstPhysicalMemories.Count > 0)
            {

                // Only when at least one module was read is ReturnCode masked with
                // LORRILIA_API_REVERSE_INVALID; with an empty list every flag set so far is kept.
                memoryInfo.ReturnCode &= (MemoryInfo.MemoryInfoReturnCode)UtilsEnum.LORRILIA_API_REVERSE_INVALID;
            }
        }

        /// <summary>
        /// Find the return code for a PhysicalMemoryInfo
        /// </summary>
        private void GetReturnCode(PhysicalMemoryInfo info)
        {
            // Each unreadable field adds its own bit, so several flags can combine. Strings count
            // as unreadable when null or empty, and numbers when 0 or negative.
            if (info.BankLabel == null || info.BankLabel.Length == 0)
            {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_BANKLABEL;
            }

            if (info.Capacity <= 0)
            {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_CAPACITY;
            }

            if (info.DeviceLocator == null || info.DeviceLocator.Length == 0)
            {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_DEVICELOCATOR;
            }

            if (info.Manufacturer == null || info.Manufacturer.Length == 0)
            {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_MANUFACTURER;
            }

            if (info.MemoryType == null || info.MemoryType.Length == 0)
            {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_MEMORYTYPE;
            }

            if (info.SerialNumber == null || info.SerialNumber.Length == 0)
            {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_SERIALNUMBER;
            }

            if (info.Speed <= 0)
            {
                info.ReturnCode |= PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode.UNABLE_TO_READ_SPEED;
            }

            //remove an eventually left over DISABLED_BY_ADMINISTRATOR flag
            info.ReturnCode &= (PhysicalMemoryInfo.PhysicalMemoryInfoReturnCode)UtilsEnum.LORRILIA_API_REVERSE_INVALID;
        }

        /// <summary>
        /// Checks if the current memory object is the same as in the motherboard
        /// </summary>
        private bool CheckOnboardMemory(FPSMBiosMemoryDevice device)
        {
            // Onboard means a form factor of Chip, Row of chips or Other together with a positive
            // Size; a DIMM, or a chip of size 0, is not onboard.
            return (StringHelper.Equals(device.FormFactor, "Chip") || StringHelper.Equals(device.FormFactor, "Row of chips") ||
                StringHelper.Equals(device.FormFactor, "Other")) && (device.Size ?? 0) > 0;
        }

        /// <summary>
        /// The memory monitor is always disabled.
        /// </summary>
        /// <returns>False</returns>
        public override bool IsValid()
        {
            return false;
        }

        #region Alerts

        ///Gets the alert for memory
        private Alert GetAlerts()
        {
            Alert outputAlert = null;

            DateTime dtAdd = DateTime.Now;

            IEnumerable<string> events;

            events = new EventLogBusiness(DataFactory).GetEventViewerAlerts(ALERT_MEMORY_NAME);

            TimeSpan difference;

            int qtyPeriods = 0;

            // Despite the name this is a count of periods: 180 / 15 = 12.
            int qtyHours = MINUTES_WARNING / SAMPLE_INTERVAL_ALERTS;
            bool match = false;
            // Counts consecutive events that fall no more than 30 seconds after the previous one.
            // For example, events at 10:00:00 and 10:00:30 give a difference of 15 and are
            // counted, while 10:00:31 gives 16 and resets the count to 0.
            foreach (string ev in events)
            {
                // The first event is compared against now plus 15 seconds, and later events
                // against the previous event time plus 15 seconds.
                dtAdd = dtAdd.AddSeconds(SAMPLE_INTERVAL_ALERTS);

                // Each event string is parsed by Convert.ToDateTime with the current culture; an
                // unparsable string throws out of GetAlerts.
                difference = Convert.ToDateTime(ev) - dtAdd;
                if (difference.TotalSeconds <= SAMPLE_INTERVAL_ALERTS)
                    qtyPeriods++;
                else
                    qtyPeriods = 0;

                // Twelve consecutive counted events set match and stop the walk early.
                if (qtyPeriods >= qtyHours)
                {
                    match = true;
                    break;
                }
                dtAdd = Convert.ToDateTime(ev);
            }
            // Whether an alert exists depends only on the event count reaching 5; the interval
            // walk only appends ALERT_INTERVAL to Description.
            if (events.Count() >= 5)
            {
                outputAlert = new Alert();
                outputAlert.Id = ALERT_ID;
                outputAlert.Title = ALERT_TITLE;
                outputAlert.Description = "";
                outputAlert.Category = "MemoryPerformance";
                outputAlert.Type = "NonCritical";
                outputAlert.Module = "memoryScreen";
                outputAlert.Menu = "system";
                outputAlert.ImgToken = "memoryAlert";
                outputAlert.TargetPipe = null;
                outputAlert.Ignored = false;
                outputAlert.Visible = true;
                outputAlert.Description = ALERT_5X;
                if (match)
                {
                    // For example, with match set the Description becomes
                    // "AlertMemory5x,AlertMemoryInterval".
                    outputAlert.Description = outputAlert.Description + "," + ALERT_INTERVAL;
                }
            }

            return outputAlert;
        }

        public void AddDataCollector(bool start)
        {
            if (dataCollector != null)
            {
                // Registers the collector under the name GetInfo starts, with CURRENT_THRESHOLD
                // and 15, the same number as SAMPLE_INTERVAL_ALERTS; start is passed through.
                dataCollector.AddDataCollector(ALERT_MEMORY_NAME, CURRENT_THRESHOLD, 15, start);
            }
        }

        public void RemoveDataCollector()
        {
            if (dataCollector != null)
            {
                // Removes the collector by the name shared with GetInfo and AddDataCollector.
                dataCollector.RemoveDataCollector(ALERT_MEMORY_NAME);
            }
        }

        #endregion
    }
}
