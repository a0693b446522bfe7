/*
 * Keeps a JSON baseline of this machine's hardware and software inventory on disk and compares the
 * live machine against it on each read. A read loads the baseline from the current directory. If
 * there is none, InitBaselineFile either migrates a file from the older directory or scans the
 * machine and writes a fresh baseline. LoadSnapshotInfo runs nine per-category loaders in a fixed
 * order. Each loader clears current values, matches live devices to stored entries by a key,
 * appends devices it has not seen and returns status flags, which are OR-ed into the snapshot's
 * ReturnCode. The isInitFile flag decides whether loaders write base values, when building a
 * baseline, or current values, when comparing against one.
 */
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.SystemInformation.DataInterface;
using LORRILIA.Modules.SystemInformation.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.Script.Serialization;

namespace LORRILIA.Modules.SystemInformation.Business
{
    /// <summary>
    /// Plugs into the generic base through the GetInfo, GetMyLock and GetFlag overrides.
    /// CheckBaseLineExists and GetInfo share the same rule: a null read of the current baseline
    /// leads to InitBaselineFile.
    /// </summary>
    internal class SnapshotMonitorBusiness : MonitorAPIBusiness<SnapshotInfo> 
    {
        #region fields
        /// <summary>
        /// Older baseline directory. It is read only by GetBaselineFromOldLocation, which moves any
        /// content found here into the current directory and deletes it here.
        /// </summary>
        private static string SNAPSHOT_BASELINE_OLD_DIR = Path.Combine(Util.ProgramDataLORRILIAPath, "Snapshot");
        /// <summary>
        /// Directory used by every current baseline read, write and delete in this class.
        /// WriteBaselineFile creates it when it is missing.
        /// </summary>
        private static string SNAPSHOT_BASELINE_NEW_DIR = Path.Combine(Util.AppDataPath, @"LORRILIA\Local Store\Snapshot");

        /// <summary>
        /// Access to the stored baseline JSON, obtained once from the factory in the constructor
        /// and used for every read, write and delete.
        /// </summary>
        private ISnapshotData snapshotData;
        /// <summary>
        /// Static, so every instance of this class hands the same lock object to the base through
        /// GetMyLock.
        /// </summary>
        private static object snapshotLock = new object();
        #endregion

        #region public methods
        /// <summary>
        /// The factory supplies snapshot data access here. LoadMemoryInfo and LoadStorageInfo later
        /// pass the base's DataFactory member to the monitor objects they build, so those read
        /// through the same data layer.
        /// </summary>
        public SnapshotMonitorBusiness(IDataFactory dataFactory) : base(dataFactory) 
        {
            snapshotData = dataFactory.GetSnapshotData();
        }

        public override Enumeration.CustomFlagsEnum GetFlag()
        {
            return Enumeration.CustomFlagsEnum.Checkup_ShowSnapshot;
        }
        /// <summary>
        /// Prefers a baseline migrated from the old directory. Only when none exists does it scan
        /// the machine with isInitFile true, stamp the creation date and persist the result. A
        /// migrated snapshot is returned as stored, without a live scan, so it carries no current
        /// values from this run.
        /// </summary>
        public SnapshotInfo InitBaselineFile()
        {
            SnapshotInfo snapshotInfo = GetBaselineFromOldLocation();
            if (snapshotInfo == null)
            {
                snapshotInfo = new SnapshotInfo();
                // Only freshly scanned baselines get a creation date here; a migrated one keeps
                // whatever date its JSON held.
                snapshotInfo.DateOfCreation = Util.GetFormattedDate(DateTime.Now);
                // Passing true makes every loader call SetPropertyBaseValue, so the new snapshot
                // holds base values only. Current values are filled on later reads through
                // GetInfo.
                LoadSnapshotInfo(snapshotInfo, true);
                // Persisting before returning lets the next GetInfo find content in the current
                // directory and take the comparison branch instead of rebuilding the baseline.
                WriteBaselineFile(snapshotInfo);
            }
            return snapshotInfo;
        }

        /// <summary>
        /// A null or empty read from the old directory returns null, which tells InitBaselineFile
        /// to build a fresh baseline. Any other content is deleted there, parsed and rewritten
        /// under the current directory.
        /// </summary>
        private SnapshotInfo GetBaselineFromOldLocation()
        {
            SnapshotInfo snapshotInfo = null;
            string jsonContent = snapshotData.ReadBaselineFile(SNAPSHOT_BASELINE_OLD_DIR);
            if (!string.IsNullOrEmpty(jsonContent))
            {
                // Deletion comes before parsing and rewriting, so once this line runs the old
                // directory no longer supplies the file. Later lookups depend on the copy written
                // to the current directory.
                snapshotData.DeleteBaselineFile(SNAPSHOT_BASELINE_OLD_DIR);
                snapshotInfo = JsonHelper.FromJson<SnapshotInfo>(jsonContent);
                WriteBaselineFile(snapshotInfo);
            }
            return snapshotInfo;
        }

        protected override object GetMyLock()
        {
            return snapshotLock;
        }

        /// <summary>
        /// Removes the current baseline before calling the inherited GetInformation, whose argument
        /// is interpreted by the base class. A GetInfo run after this reads no content and goes
        /// through InitBaselineFile. That recaptures base values from the live machine, unless an
        /// old-directory file still exists to be migrated instead.
        /// </summary>
        public SnapshotInfo GetInfoResetBaseline()
        {
            snapshotData.DeleteBaselineFile(SNAPSHOT_BASELINE_NEW_DIR);
            return GetInformation(true);
        }

        /// <summary>
        /// Reads the stored baseline and compares. Null content starts InitBaselineFile, and the
        /// result then carries only base values. Otherwise the baseline is parsed and
        /// LoadSnapshotInfo(false) writes the live scan as current values next to the stored base
        /// values. The refreshed object is not written back to disk here.
        /// </summary>
        protected override SnapshotInfo GetInfo()
        {
            SnapshotInfo snapshotInfo = null;

            // The read is wrapped by the error handler's TryExecute, and only a null result is
            // treated as no baseline.
            string jsonContent = ErrorHandler.getInstance().TryExecute(() => { return snapshotData.ReadBaselineFile(SNAPSHOT_BASELINE_NEW_DIR); });
            if (jsonContent == null)
                snapshotInfo = this.InitBaselineFile();
            else
            {
                snapshotInfo = JsonHelper.FromJson<SnapshotInfo>(jsonContent);
                // Passing false leaves the base values from the file untouched. Devices reported
                // now but absent from the file are appended with current values only, so they have
                // no base values to compare against.
                LoadSnapshotInfo(snapshotInfo, false);
            }
            return snapshotInfo;
        }

        /// <summary>
        /// Makes sure a baseline file exists without producing a comparison. The snapshot that
        /// InitBaselineFile returns is discarded.
        /// </summary>
        public void CheckBaseLineExists()
        {
            string jsonContent = ErrorHandler.getInstance().TryExecute(() => { return snapshotData.ReadBaselineFile(SNAPSHOT_BASELINE_NEW_DIR); });
            if (jsonContent == null)
                this.InitBaselineFile();
        }

        #endregion

        #region private methods

        /// <summary>
        /// Any null collection is replaced with an empty one first, so every loader can clear,
        /// search and append without its own null checks. The loaders then run in a fixed order
        /// against the same object.
        /// </summary>
        private void LoadSnapshotInfo(SnapshotInfo snapshotInfo, bool isInitFile)
        {
            if (snapshotInfo.HardDrives == null)
                snapshotInfo.HardDrives = new List<SnapshotHardDriveInfo>();
            if (snapshotInfo.Programs == null)
                snapshotInfo.Programs = new List<SnapshotDeviceInfo>();
            if (snapshotInfo.VideoCards == null)
                snapshotInfo.VideoCards = new List<SnapshotDeviceInfo>();
            if (snapshotInfo.Processors == null)
                snapshotInfo.Processors = new List<SnapshotDeviceInfo>();
            if (snapshotInfo.Memory == null)
                snapshotInfo.Memory = new SnapshotMemoryInfo();
            if (snapshotInfo.Motherboard == null)
                snapshotInfo.Motherboard = new List<SnapshotDeviceInfo>();
            if (snapshotInfo.Network == null)
                snapshotInfo.Network = new List<SnapshotDeviceInfo>();
            if (snapshotInfo.SoundCards == null)
                snapshotInfo.SoundCards = new List<SnapshotDeviceInfo>();
            if (snapshotInfo.StartupPrograms == null)
                snapshotInfo.StartupPrograms = new List<SnapshotDeviceInfo>();

            // Flags from each loader are OR-ed in, and ReturnCode is not reset first, so bits
            // already on the object, including any parsed from the JSON, stay set. For example,
            // UNABLE_TO_READ_PROCESSORS from one loader and INVALID_MEMORY_DATA from another leave
            // both bits set.
            snapshotInfo.ReturnCode |= LoadStorageInfo(snapshotInfo.HardDrives, isInitFile);
            snapshotInfo.ReturnCode |= LoadInstalledProgramsInfo(snapshotInfo.Programs, isInitFile);
            snapshotInfo.ReturnCode |= LoadVideocardInfo(snapshotInfo.VideoCards, isInitFile);
            snapshotInfo.ReturnCode |= LoadProcessorInfo(snapshotInfo.Processors, isInitFile);
            snapshotInfo.ReturnCode |= LoadMemoryInfo(snapshotInfo.Memory, isInitFile);
            snapshotInfo.ReturnCode |= LoadMotherboardInfo(snapshotInfo.Motherboard, isInitFile);
            snapshotInfo.ReturnCode |= LoadNetworkInfo(snapshotInfo.Network, isInitFile);
            snapshotInfo.ReturnCode |= LoadSoundcardInfo(snapshotInfo.SoundCards, isInitFile);
            snapshotInfo.ReturnCode |= LoadStartupProgramsInfo(snapshotInfo.StartupPrograms, isInitFile);

            // IsValid comes from the base class. A false result adds DISABLED_BY_ADMINISTRATOR
            // after all data has already been loaded, so the data is still present alongside the
            // flag.
            if (!this.IsValid())
                snapshotInfo.ReturnCode |= SnapshotInfo.SnapshotInfoReturnCode.DISABLED_BY_ADMINISTRATOR;

            // The mask keeps only the low 31 bits and clears the highest one. For example,
            // 0x80000005 & 0x7FFFFFFF gives 0x00000005, so a flag stored in that top bit never
            // survives this method.
            snapshotInfo.ReturnCode &= (SnapshotInfo.SnapshotInfoReturnCode)Int32.MaxValue;
        }

        /// <summary>
        /// Writes with JavaScriptSerializer while reads parse with JsonHelper.FromJson, so any
        /// shape change to SnapshotInfo has to stay readable by both. Directory creation sits
        /// outside the try, so a failure there reaches the caller. Serialization and write failures
        /// are handed to the error handler, and the method returns normally.
        /// </summary>
        private void WriteBaselineFile(SnapshotInfo snapshotInfo)
        {
            DirectoryInfo info = new DirectoryInfo(SNAPSHOT_BASELINE_NEW_DIR);
            if (!info.Exists)
                info.Create();
            try
            {
                string jsonfile = new JavaScriptSerializer().Serialize(snapshotInfo);
                snapshotData.WriteBaselineFile(jsonfile, SNAPSHOT_BASELINE_NEW_DIR);
            }
            catch (Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
            }
        }

        /// <summary>
        /// Processors are matched by DeviceId alone. Any exception, during the fetch or for a
        /// single CPU, sets isValidData false. At the end a non-empty list with a failure adds
        /// INVALID_PROCESSORS_DATA, and an empty list adds UNABLE_TO_READ_PROCESSORS. The list also
        /// contains baseline entries, so a failed live read with two stored CPUs reports INVALID,
        /// not UNABLE.
        /// </summary>
        private SnapshotInfo.SnapshotInfoReturnCode LoadProcessorInfo(List<SnapshotDeviceInfo> snapshotDevicesInfo, bool isInitFile)
        {
            bool isValidData = true;
            SnapshotInfo.SnapshotInfoReturnCode returnCode = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;
            try
            {
                // The fetch runs before the clear, so if it throws, existing current values are
                // left as they were.
                List<CPUInfo> lstProcessors = new ProcessorBusiness().GetInformation();
                // Clearing every entry first means a CPU that is no longer reported ends with
                // empty current values while keeping its base values.
                snapshotDevicesInfo.ForEach(p => p.ClearCurrentValues());
                foreach (CPUInfo cpu in lstProcessors)
                {
                    try
                    {
                        // FirstOrDefault takes the first match, so two reported CPUs with the same
                        // DeviceID share one entry, and the later one's values overwrite the
                        // earlier one's.
                        SnapshotDeviceInfo processor = snapshotDevicesInfo.FirstOrDefault(d => StringHelper.Equals(d.DeviceId, cpu.DeviceID));
                        if (processor == null)
                        {
                            processor = new SnapshotDeviceInfo();
                            processor.DeviceId = cpu.DeviceID;
                            // The type name is recorded on new entries, but this loader's lookup
                            // above does not compare it.
                            processor.DeviceTypeName = "SystemInfoProcessors";
                            snapshotDevicesInfo.Add(processor);
                        }
                        // An init run fills base values, and a comparison run fills current values
                        // on the same entry, so both sides of the comparison live on one object.
                        if (isInitFile)
                        {
                            processor.SetPropertyBaseValue("Snapshot_Processor_Manufacturer", cpu.Manufacturer);
                            processor.SetPropertyBaseValue("Snapshot_Processor_Cores", cpu.Core);
                            processor.SetPropertyBaseValue("Snapshot_Processor_Name", cpu.Name);
                        }
                        else
                        {
                            processor.SetPropertyValue("Snapshot_Processor_Manufacturer", cpu.Manufacturer);
                            processor.SetPropertyValue("Snapshot_Processor_Cores", cpu.Core);
                            processor.SetPropertyValue("Snapshot_Processor_Name", cpu.Name);
                        }
                    }
                    catch (Exception exception)
                    {
                        ErrorHandler.getInstance().Handle(exception);
                        isValidData = false;
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
                isValidData = false;
            }
            if (snapshotDevicesInfo != null && snapshotDevicesInfo.Count > 0)
            {
                if (!isValidData)
                    returnCode |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_PROCESSORS_DATA;
            }
            else
                returnCode |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_PROCESSORS;
            return returnCode;
        }

        /// <summary>
        /// Total memory is stored on the memory object itself. Each physical module becomes an
        /// entry in PhysicalMemories, keyed by its locator and bank label. Status depends only on
        /// the module count: modules present with any failure gives INVALID_MEMORY_DATA, and no
        /// modules gives UNABLE_TO_READ_MEMORY.
        /// </summary>
        private SnapshotInfo.SnapshotInfoReturnCode LoadMemoryInfo(SnapshotMemoryInfo snapshotMemoryInfo, bool isInitFile)
        {
            bool isValidData = true;
            SnapshotInfo.SnapshotInfoReturnCode returnCode = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;
            try
            {
                MemoryInfo memoryInfo = new MemoryMonitorBusiness(DataFactory).GetInformation();

                // Clears the memory object's own current values before the total is rewritten.
                // Module entries are cleared separately below.
                snapshotMemoryInfo.ClearCurrentValues();
                snapshotMemoryInfo.DeviceTypeName = "SystemInfoMemory";
                // Capacity goes through Util.ConvertBytesToAppropriateUnit before storing, so base
                // and current values hold the converted form rather than a raw byte count. Both
                // sides use the same conversion, which keeps them comparable.
                if (isInitFile)
                    snapshotMemoryInfo.SetPropertyBaseValue("Snapshot_Memory_TotalMemory", Util.ConvertBytesToAppropriateUnit(memoryInfo.totalMachineMemory));
                else
                    snapshotMemoryInfo.SetPropertyValue("Snapshot_Memory_TotalMemory", Util.ConvertBytesToAppropriateUnit(memoryInfo.totalMachineMemory));

                //Limpa o valores atuais
                if (snapshotMemoryInfo.PhysicalMemories != null)
                    snapshotMemoryInfo.PhysicalMemories.ForEach(m => m.ClearCurrentValues());

                foreach (PhysicalMemoryInfo memory in memoryInfo.lstPhysicalMemories)
                {
                    try
                    {
                        // The key is a plain concatenation with no separator. For example, locator
                        // "A" and bank "B" give "AB", so different pairs that join to the same
                        // text share one entry.
                        String name = memory.DeviceLocator + memory.BankLabel;
                        // GetPhysicalMemory performs the key lookup. When nothing matches, a new
                        // entry typed "MemoryHeader" is appended.
                        SnapshotDeviceInfo item = snapshotMemoryInfo.GetPhysicalMemory(name);
                        if (item == null)
                        {
                            item = new SnapshotDeviceInfo();
                            item.DeviceId = name;
                            item.DeviceTypeName = "MemoryHeader";
                            snapshotMemoryInfo.PhysicalMemories.Add(item);
                        }
                        if (isInitFile)
                        {
                            item.SetPropertyBaseValue("Snapshot_Memory_Manufacturer", memory.Manufacturer);
                            item.SetPropertyBaseValue("Snapshot_Memory_SerialNumber", memory.SerialNumber);
                            item.SetPropertyBaseValue("Snapshot_Memory_SlotSize", Util.ConvertBytesToAppropriateUnit(memory.Capacity));
                        }
                        else
                        {
                            item.SetPropertyValue("Snapshot_Memory_Manufacturer", memory.Manufacturer);
                            item.SetPropertyValue("Snapshot_Memory_SerialNumber", memory.SerialNumber);
                            item.SetPropertyValue("Snapshot_Memory_SlotSize", Util.ConvertBytesToAppropriateUnit(memory.Capacity));
                        }
                    }
                    catch (Exception exception)
                    {
                        ErrorHandler.getInstance().Handle(exception);
                        isValidData = false;
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
                isValidData = false;
            }
            // Only PhysicalMemories is counted, so a total-memory value alone does not prevent
            // UNABLE_TO_READ_MEMORY.
            if (snapshotMemoryInfo != null && snapshotMemoryInfo.PhysicalMemories.Count > 0)
            {
                if (!isValidData)
                    returnCode |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_MEMORY_DATA;
            }
            else
                returnCode |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_MEMORY;
            return returnCode;
        }

        /// <summary>
        /// Builds a two-level tree: physical drives, each with a Partitions list of its logical
        /// disks. Caught exceptions here are logged but set no flag. Status comes from the live
        /// device list: a null or empty list gives UNABLE_TO_READ_HARDDRIVES, and any device with
        /// the INVALID bit in its own ReturnCode gives INVALID_HARDDRIVES_DATA.
        /// </summary>
        private SnapshotInfo.SnapshotInfoReturnCode LoadStorageInfo(List<SnapshotHardDriveInfo> storageInfoList, bool isInitFile)
        {
            SnapshotInfo.SnapshotInfoReturnCode returnCode = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;
            List<StorageDeviceInfo> storageDeviceInfoList = null;
            try
            {
                // Drive-level current values are cleared before the scan. A drive's partitions are
                // cleared only when that drive is reported again below.
                storageInfoList.ForEach(s => s.ClearCurrentValues());
                StorageDeviceMonitorBusiness business = new StorageDeviceMonitorBusiness(DataFactory);
                storageDeviceInfoList = business.GetInformation();


                // Removable devices are skipped, so they never get an entry, and a baseline entry
                // for one only has its current values cleared.
                foreach (StorageDeviceInfo storageDeviceInfo in storageDeviceInfoList.Where(s => !s.Removable))
                {
                    try
                    {
                        // A match needs both the "SystemInfoHD" type and the same DeviceID.
                        SnapshotHardDriveInfo hardDrive = storageInfoList.FirstOrDefault(d => StringHelper.Equals(d.DeviceTypeName, "SystemInfoHD") && StringHelper.Equals(d.DeviceId, storageDeviceInfo.DeviceID));
                        if (hardDrive == null)
                        {
                            hardDrive = new SnapshotHardDriveInfo();
                            hardDrive.DeviceId = storageDeviceInfo.DeviceID;
                            hardDrive.DeviceTypeName = "SystemInfoHD";
                            storageInfoList.Add(hardDrive);
                        }
                        // Partitions can be null both on entries parsed from JSON and on newly
                        // created ones, so it is set before any partition work.
                        if (hardDrive.Partitions == null)
                            hardDrive.Partitions = new List<SnapshotDeviceInfo>();
                        if (isInitFile)
                        {
                            hardDrive.SetPropertyBaseValue("Snapshot_HardDrive_Name", storageDeviceInfo.Caption);
                            hardDrive.SetPropertyBaseValue("Snapshot_HardDrive_Capacity", Util.ConvertBytesToAppropriateUnit(storageDeviceInfo.Size));
                        }
                        else
                        {
                            hardDrive.SetPropertyValue("Snapshot_HardDrive_Name", storageDeviceInfo.Caption);
                            hardDrive.SetPropertyValue("Snapshot_HardDrive_Capacity", Util.ConvertBytesToAppropriateUnit(storageDeviceInfo.Size));
                        }

                        // Clearing after the drive lookup leaves partitions that have disappeared
                        // from this drive with empty current values.
                        hardDrive.Partitions.ForEach(p => p.ClearCurrentValues());

                        SnapshotDeviceInfo partition = null;
                        foreach (LogicalDiskInfo logicalDisk in storageDeviceInfo.LogicalDisks)
                        {
                            try
                            {
                                // Partitions are looked up only inside this drive, so the same
                                // logical disk DeviceID under two drives yields two separate
                                // entries.
                                partition = hardDrive.Partitions.FirstOrDefault(p => StringHelper.Equals(p.DeviceTypeName, "PARTITION") && StringHelper.Equals(p.DeviceId, logicalDisk.DeviceID));
                                if (partition == null)
                                {
                                    partition = new SnapshotDeviceInfo();
                                    partition.DeviceId = logicalDisk.DeviceID;
                                    partition.DeviceTypeName = "PARTITION";
                                    hardDrive.Partitions.Add(partition);
                                }
                                if (isInitFile)
                                {
                                    partition.SetPropertyBaseValue("Snapshot_HardDrive_Name", logicalDisk.Caption);
                                    partition.SetPropertyBaseValue("Snapshot_HardDrive_Capacity", Util.ConvertBytesToAppropriateUnit(logicalDisk.Size));
                                    // Free space is recorded only when the file system is not
                                    // "RAW". A RAW partition gets a name and capacity only.
                                    if (!StringHelper.Equals(logicalDisk.FileSystem, "RAW"))
                                        partition.SetPropertyBaseValue("Snapshot_HardDrive_VolumeFreeSpace", Util.ConvertBytesToAppropriateUnit(logicalDisk.FreeSpace));
                                }
                                else
                                {
                                    partition.SetPropertyValue("Snapshot_HardDrive_Name", logicalDisk.Caption);
                                    partition.SetPropertyValue("Snapshot_HardDrive_Capacity", Util.ConvertBytesToAppropriateUnit(logicalDisk.Size));
                                    if (!StringHelper.Equals(logicalDisk.FileSystem, "RAW"))
                                        partition.SetPropertyValue("Snapshot_HardDrive_VolumeFreeSpace", Util.ConvertBytesToAppropriateUnit(logicalDisk.FreeSpace));
                                }
                            }
                            catch (Exception exception)
                            {
                                // A failing partition is logged and skipped. The rest of the drive
                                // and this method's status are unaffected.
                                ErrorHandler.getInstance().Handle(exception);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        ErrorHandler.getInstance().Handle(exception);
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
            }
            // The count includes the removable devices filtered out above. For example, one
            // removable stick and nothing else gives a count of 1, so UNABLE_TO_READ_HARDDRIVES is
            // not set.
            if (storageDeviceInfoList != null && storageDeviceInfoList.Count > 0)
            {
                // A bitwise test on each device's ReturnCode; a single device with the INVALID bit
                // is enough to add the flag.
                if (storageDeviceInfoList.Any(d => (d.ReturnCode & StorageDeviceInfo.StorageDeviceInfoReturnCode.INVALID) == StorageDeviceInfo.StorageDeviceInfoReturnCode.INVALID))
                    returnCode |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_HARDDRIVES_DATA;
            }
            else
                returnCode |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_HARDDRIVES;
            return returnCode;
        }

        /// <summary>
        /// Each board arrives as a dictionary and is keyed by type name plus serial number. A
        /// missing dictionary key throws KeyNotFoundException, which is caught per board and sets
        /// isValidData false. A missing "SerialNumber" throws before any entry is added. A missing
        /// later key throws after the entry has been added, leaving it partly filled.
        /// </summary>
        private SnapshotInfo.SnapshotInfoReturnCode LoadMotherboardInfo(List<SnapshotDeviceInfo> motherboards, bool isInitFile)
        {
            bool isValidData = true;
            SnapshotInfo.SnapshotInfoReturnCode returnCode = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;
            try
            {
                motherboards.ForEach(m => m.ClearCurrentValues());
                List<Dictionary<string, string>> motherboardProperties = Motherboard.GetMotherboard();
                foreach (Dictionary<string, String> properties in motherboardProperties)
                {
                    try
                    {
                        // The lookup reads properties["SerialNumber"], so a board without that key
                        // fails here and is skipped.
                        SnapshotDeviceInfo motherboard = motherboards.FirstOrDefault(d => StringHelper.Equals("SystemInfoMotherboard", d.DeviceTypeName) && StringHelper.Equals(d.DeviceId, properties["SerialNumber"]));
                        if (motherboard == null)
                        {
                            motherboard = new SnapshotDeviceInfo();
                            motherboard.DeviceId = properties["SerialNumber"];
                            motherboard.DeviceTypeName = "SystemInfoMotherboard";
                            motherboards.Add(motherboard);
                        }
                        if (isInitFile)
                        {
                            motherboard.SetPropertyBaseValue("Snapshot_Motherboard_Manufacturer", properties["Manufacturer"]);
                            motherboard.SetPropertyBaseValue("Snapshot_Motherboard_Version", properties["SMVersion"]);
                            motherboard.SetPropertyBaseValue("Snapshot_Motherboard_Product", properties["Product"]);
                            motherboard.SetPropertyBaseValue("Snapshot_Motherboard_SerialNumber", properties["SerialNumber"]);
                            motherboard.SetPropertyBaseValue("Snapshot_Motherboard_BIOSVersion", properties["BIOSVersion"]);
                            motherboard.SetPropertyBaseValue("Snapshot_Motherboard_BIOSReleaseDate", properties["ReleaseDate"]);
                            motherboard.SetPropertyBaseValue("Snapshot_Motherboard_BIOSVendor", properties["Vendor"]);
                        }
                        else
                        {
                            motherboard.SetPropertyValue("Snapshot_Motherboard_Manufacturer", properties["Manufacturer"]);
                            motherboard.SetPropertyValue("Snapshot_Motherboard_Version", properties["SMVersion"]);
                            motherboard.SetPropertyValue("Snapshot_Motherboard_Product", properties["Product"]);
                            motherboard.SetPropertyValue("Snapshot_Motherboard_SerialNumber", properties["SerialNumber"]);
                            motherboard.SetPropertyValue("Snapshot_Motherboard_BIOSVersion", properties["BIOSVersion"]);
                            motherboard.SetPropertyValue("Snapshot_Motherboard_BIOSReleaseDate", properties["ReleaseDate"]);
                            motherboard.SetPropertyValue("Snapshot_Motherboard_BIOSVendor", properties["Vendor"]);
                        }
                    }
                    catch (Exception exception)
                    {
                        ErrorHandler.getInstance().Handle(exception);
                        isValidData = false;
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
                isValidData = false;
            }
            // As in the other loaders, baseline entries count here, so a failed live read with a
            // stored board gives INVALID_MOTHERBOARD_DATA rather than UNABLE.
            if (motherboards != null && motherboards.Count > 0)
            {
                if (!isValidData)
                    returnCode |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_MOTHERBOARD_DATA;
            }
            else
                returnCode |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_MOTHERBOARD;
            return returnCode;
        }

        /// <summary>
        /// A card's identity is Name and PNPDeviceID joined by "|"; for example, "X" and "Y" give
        /// "X|Y". The stored name property comes from the separate VideoCardName key. Failure and
        /// empty-list handling follow the processor pattern and use the video card flags.
        /// </summary>
        private SnapshotInfo.SnapshotInfoReturnCode LoadVideocardInfo(List<SnapshotDeviceInfo> videoCardList, bool isInitFile)
        {
            bool isValidData = true;
            SnapshotInfo.SnapshotInfoReturnCode returnCode = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;
            try
            {
                videoCardList.ForEach(v => v.ClearCurrentValues());
                List<Dictionary<string, String>> _videoCards = VideoCard.GetVideoCard();
                foreach (Dictionary<string, String> properties in _videoCards)
                {
                    try
                    {
                        // Both the type name and the joined identity must match. A card whose Name
                        // or PNPDeviceID changes therefore appears as a new entry, and the old
                        // entry keeps only base values.
                        SnapshotDeviceInfo videoCard = videoCardList.FirstOrDefault(d => StringHelper.Equals(d.DeviceTypeName, "SystemInfoVideoCard") && StringHelper.Equals(d.DeviceId, properties["Name"] + "|" + properties["PNPDeviceID"]));
                        if (videoCard == null)
                        {
                            videoCard = new SnapshotDeviceInfo();
                            videoCard.DeviceId = properties["Name"] + "|" + properties["PNPDeviceID"];
                            videoCard.DeviceTypeName = "SystemInfoVideoCard";
                            videoCardList.Add(videoCard);
                        }
                        else
                            videoCard.ClearCurrentValues();
                        if (isInitFile)
                        {
                            videoCard.SetPropertyBaseValue("Snapshot_Videocard_Name", properties["VideoCardName"]);
                            videoCard.SetPropertyBaseValue("Snapshot_Videocard_CardMemory", properties["VideoCardMemory"]);
                            videoCard.SetPropertyBaseValue("Snapshot_Videocard_DriverVersion", properties["DriverVersionOnly"]);
                            videoCard.SetPropertyBaseValue("Snapshot_Videocard_Provider", properties["DriverProvider"]);
                        }
                        else
                        {
                            videoCard.SetPropertyValue("Snapshot_Videocard_Name", properties["VideoCardName"]);
                            videoCard.SetPropertyValue("Snapshot_Videocard_CardMemory", properties["VideoCardMemory"]);
                            videoCard.SetPropertyValue("Snapshot_Videocard_DriverVersion", properties["DriverVersionOnly"]);
                            videoCard.SetPropertyValue("Snapshot_Videocard_Provider", properties["DriverProvider"]);
                        }
                    }
                    catch (Exception exception)
                    {
                        ErrorHandler.getInstance().Handle(exception);
                        isValidData = false;
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
                isValidData = false;
            }
            if (videoCardList != null && videoCardList.Count > 0)
            {
                if (!isValidData)
                    returnCode |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_VIDEO_CARDS_DATA;
            }
            else
                returnCode |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_VIDEO_CARDS;
            return returnCode;
        }

        /// <summary>
        /// Sound cards are keyed by type name plus DeviceID, and matched entries are cleared again
        /// before writing. The closing check tests the list for null only. LoadSnapshotInfo always
        /// passes a list, so the outcome is either SUCCESS or, after any caught failure,
        /// INVALID_SOUND_CARDS_DATA.
        /// </summary>
        private SnapshotInfo.SnapshotInfoReturnCode LoadSoundcardInfo(List<SnapshotDeviceInfo> snapshotDevicesInfo, bool isInitFile)
        {
            bool isValidData = true;
            SnapshotInfo.SnapshotInfoReturnCode returnCode = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;
            try
            {
                // The fetch runs before the clear, so a throw here leaves existing current values
                // untouched.
                List<Dictionary<string, String>> _lstSoundCard = SoundCard.GetSoundCard();
                snapshotDevicesInfo.ForEach(s => s.ClearCurrentValues());
                foreach (Dictionary<string, String> item in _lstSoundCard)
                {
                    try
                    {
                        SnapshotDeviceInfo soundCard = snapshotDevicesInfo.FirstOrDefault(d => StringHelper.Equals(d.DeviceTypeName, "SystemInfoSoundCard") && StringHelper.Equals(d.DeviceId, item["DeviceID"]));
                        if (soundCard == null)
                        {
                            soundCard = new SnapshotDeviceInfo();
                            soundCard.DeviceId = item["DeviceID"];
                            soundCard.DeviceTypeName = "SystemInfoSoundCard";
                            snapshotDevicesInfo.Add(soundCard);
                        }
                        else
                            soundCard.ClearCurrentValues();
                        if (isInitFile)
                        {
                            soundCard.SetPropertyBaseValue("Snapshot_Soundcard_Name", item["Name"]);
                            soundCard.SetPropertyBaseValue("Snapshot_Soundcard_DriverProvider", item["DriverProvider"]);
                            soundCard.SetPropertyBaseValue("Snapshot_Soundcard_DriverVersion", item["DriverVersion"]);
                        }
                        else
                        {
                            soundCard.SetPropertyValue("Snapshot_Soundcard_Name", item["Name"]);
                            soundCard.SetPropertyValue("Snapshot_Soundcard_DriverProvider", item["DriverProvider"]);
                            soundCard.SetPropertyValue("Snapshot_Soundcard_DriverVersion", item["DriverVersion"]);
                        }
                    }
                    catch (Exception exception)
                    {
                        ErrorHandler.getInstance().Handle(exception);
                        isValidData = false;
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
                isValidData = false;
            }
            if (snapshotDevicesInfo != null)
            {
                if (!isValidData)
                    returnCode |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_SOUND_CARDS_DATA;
            }
            else
                returnCode |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_SOUND_CARDS;
            return returnCode;
        }

        /// <summary>
        /// Adapters are keyed by DeviceName alone, with no type check, and that name is also stored
        /// as the name property. Failure and empty-list handling follow the processor pattern with
        /// the network flags.
        /// </summary>
        private SnapshotInfo.SnapshotInfoReturnCode LoadNetworkInfo(List<SnapshotDeviceInfo> snapshotDevicesInfo, bool isInitFile)
        {
            List<InternetConnection> lstInternetConnections = null;
            bool isValidData = true;
            SnapshotInfo.SnapshotInfoReturnCode returnCode = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;
            try
            {
                InternetConnectionBusiness network = new InternetConnectionBusiness();
                lstInternetConnections = network.GetInternetConnections();
                // Adapters lacking a name, driver provider or driver version are dropped before
                // matching. They neither add entries nor count as failures.
                lstInternetConnections = lstInternetConnections.Where(d => !string.IsNullOrEmpty(d.DeviceName) && !string.IsNullOrEmpty(d.DriverProvider) && !string.IsNullOrEmpty(d.DriverVersion)).ToList();
                // Clearing happens after the fetch and filter, so a throw in either leaves current
                // values as they were.
                snapshotDevicesInfo.ForEach(n => n.ClearCurrentValues());
                foreach (InternetConnection adapter in lstInternetConnections)
                {
                    try
                    {
                        SnapshotDeviceInfo networkCard = snapshotDevicesInfo.FirstOrDefault(d => StringHelper.Equals(d.DeviceId, adapter.DeviceName));
                        if (networkCard == null)
                        {
                            networkCard = new SnapshotDeviceInfo();
                            networkCard.DeviceId = adapter.DeviceName;
                            networkCard.DeviceTypeName = "SystemInfoNetworkCard";
                            snapshotDevicesInfo.Add(networkCard);
                        }
                        else
                            networkCard.ClearCurrentValues();
                        if (isInitFile)
                        {
                            networkCard.SetPropertyBaseValue("Snapshot_Networkcard_Name", adapter.DeviceName);
                            networkCard.SetPropertyBaseValue("Snapshot_Networkcard_DriverProvider", adapter.DriverProvider);
                            networkCard.SetPropertyBaseValue("Snapshot_Networkcard_DriverVersion", adapter.DriverVersion);
                        }
                        else
                        {
                            networkCard.SetPropertyValue("Snapshot_Networkcard_Name", adapter.DeviceName);
                            networkCard.SetPropertyValue("Snapshot_Networkcard_DriverProvider", adapter.DriverProvider);
                            networkCard.SetPropertyValue("Snapshot_Networkcard_DriverVersion", adapter.DriverVersion);
                        }
                    }
                    catch (Exception error)
                    {
                        ErrorHandler.getInstance().Handle(error);
                        isValidData = false;
                    }
                }
            }
            catch (Exception error)
            {
                ErrorHandler.getInstance().Handle(error);
                isValidData = false;
            }
            if (snapshotDevicesInfo != null && snapshotDevicesInfo.Count > 0)
            {
                if (!isValidData)
                    returnCode |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_NETWORK_DATA;
            }
            else
                returnCode |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_NETWORK;
            return returnCode;
        }

        /// <summary>
        /// Reads installed software from the registry through ConfHistorySoftwareChangeBusiness,
        /// ordered by name so new entries are appended alphabetically within a run. Entries are
        /// keyed by type plus Name, so two installed items sharing a name map to one entry, and the
        /// later one in sort order overwrites its values.
        /// </summary>
        private SnapshotInfo.SnapshotInfoReturnCode LoadInstalledProgramsInfo(List<SnapshotDeviceInfo> programsList, bool isInitFile)
        {
            bool isValidData = true;
            SnapshotInfo.SnapshotInfoReturnCode returnCode = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;
            try
            {
                programsList.ForEach(p => p.ClearCurrentValues());
                // OrderBy is deferred, so the sort runs when the foreach starts, still inside the
                // outer try.
                IEnumerable<SoftwareChange> programs = ConfHistorySoftwareChangeBusiness.GetCurrentSoftwareFromRegistry().OrderBy<SoftwareChange, string>(s => s.Name);
                foreach (SoftwareChange properties in programs)
                {
                    try
                    {
                        SnapshotDeviceInfo program = programsList.FirstOrDefault(d => StringHelper.Equals("SystemInfoInstalledPrograms", d.DeviceTypeName) && StringHelper.Equals(d.DeviceId, properties.Name));
                        if (program == null)
                        {
                            program = new SnapshotDeviceInfo();
                            program.DeviceTypeName = "SystemInfoInstalledPrograms";
                            program.DeviceId = properties.Name;
                            programsList.Add(program);
                        }
                        if (isInitFile)
                        {
                            program.SetPropertyBaseValue("Snapshot_InstalledPrograms_Name", properties.Name);
                            program.SetPropertyBaseValue("Snapshot_InstalledPrograms_Publisher", properties.Publisher);
                            program.SetPropertyBaseValue("Snapshot_InstalledPrograms_Version", properties.Version);
                        }
                        else
                        {
                            program.SetPropertyValue("Snapshot_InstalledPrograms_Name", properties.Name);
                            program.SetPropertyValue("Snapshot_InstalledPrograms_Publisher", properties.Publisher);
                            program.SetPropertyValue("Snapshot_InstalledPrograms_Version", properties.Version);
                        }
                    }
                    catch (Exception exception)
                    {
                        ErrorHandler.getInstance().Handle(exception);
                        isValidData = false;
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
                isValidData = false;
            }
            // Baseline entries count toward the list size, so a failed registry read with a stored
            // baseline reports INVALID_PROGRAMS_DATA, not UNABLE_TO_READ_PROGRAMS.
            if (programsList != null && programsList.Count > 0)
            {
                if (!isValidData)
                    returnCode |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_PROGRAMS_DATA;
            }
            else
                returnCode |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_PROGRAMS;
            return returnCode;
        }

        /// <summary>
        /// Startup entries are keyed by their "Command" value alone and sorted by "Caption". Two
        /// entries with the same command collapse into one, the later overwriting. The closing
        /// check tests only for null, so, as with sound cards, the result is SUCCESS or
        /// INVALID_STARTUP_PROGRAMS_DATA.
        /// </summary>
        private SnapshotInfo.SnapshotInfoReturnCode LoadStartupProgramsInfo(List<SnapshotDeviceInfo> snapshotDevicesInfo, bool isInitFile)
        {
            bool isValidData = true;
            SnapshotInfo.SnapshotInfoReturnCode returnCode = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;
            try
            {
                // ToList forces the sort here, before the clear. If any dictionary lacks
                // "Caption", the throw lands in the outer catch: nothing is cleared or added, and
                // the run is flagged invalid.
                List<Dictionary<string, string>> startupPrograms = StartupPrograms.GetStartupProgramsFromRegistry().OrderBy(s => s["Caption"]).ToList();
                snapshotDevicesInfo.ForEach(p => p.ClearCurrentValues());
                foreach (Dictionary<string, String> item in startupPrograms)
                {
                    try
                    {
                        // With no type check, any entry in this list whose DeviceId equals the
                        // command matches.
                        SnapshotDeviceInfo startupProgram = snapshotDevicesInfo.FirstOrDefault(d => StringHelper.Equals(d.DeviceId, item["Command"]));
                        if (startupProgram == null)
                        {
                            startupProgram = new SnapshotDeviceInfo();
                            startupProgram.DeviceId = item["Command"];
                            startupProgram.DeviceTypeName = "SystemInfoStartupPrograms";
                            snapshotDevicesInfo.Add(startupProgram);
                        }
                        else
                            startupProgram.ClearCurrentValues();
                        if (isInitFile)
                        {
                            startupProgram.SetPropertyBaseValue("Snapshot_StartupPrograms_Name", item["Caption"]);
                            startupProgram.SetPropertyBaseValue("Snapshot_StartupPrograms_Path", item["Command"]);
                        }
                        else
                        {
                            startupProgram.SetPropertyValue("Snapshot_StartupPrograms_Name", item["Caption"]);
                            startupProgram.SetPropertyValue("Snapshot_StartupPrograms_Path", item["Command"]);
                        }
                    }
                    catch (Exception exception)
                    {
                        ErrorHandler.getInstance().Handle(exception);
                        isValidData = false;
                    }
                }
            }
            catch (Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
                isValidData = false;
            }
            if (snapshotDevicesInfo != null)
            {
                if (!isValidData)
                    returnCode |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_STARTUP_PROGRAMS_DATA;
            }
            else
                returnCode |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_STARTUP_PROGRAMS;
            return returnCode;
        }

        #endregion
    }
}
