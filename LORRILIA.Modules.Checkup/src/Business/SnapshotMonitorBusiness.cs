/*
 * Keeps a JSON baseline of the machine's hardware and software inventory on disk. On each later
 * read, it fills the same objects with freshly scanned values next to the stored ones. GetInfo
 * reads the baseline from the per-user directory; when none is found, InitBaselineFile first moves
 * a file over from the older shared directory, and otherwise scans the machine in base mode and
 * writes the result. LoadSnapshotInfo drives nine category loaders, and each one follows the same
 * steps: clear existing entries, match scanned items by DeviceId, write base or current values
 * depending on isInitFile, and return status flags that are OR-ed into ReturnCode. A static lock
 * object is handed to the base class, so every instance shares it.
 */
#region Usings

using LORRILIA.Core;
using LORRILIA.Modules.Checkup.Business.SystemInfo;
using LORRILIA.Modules.Checkup.DataInterface;
using LORRILIA.Modules.Checkup.Entity;
using LORRILIA.Modules.Checkup.Entity.Attribute;
using LORRILIA.Modules.Checkup.Entity.Snapshot;
using LORRILIA.Modules.Checkup.Aspect;
using System.Collections.Generic;
using System.IO;
using System.Linq;

#endregion

namespace LORRILIA.Modules.Checkup.Business
{
    [CanExecute]
    [LogAspect]
    class SnapshotMonitorBusiness : MonitorAPIBusiness<SnapshotInfo>
    {
        #region Atributtes

        /// <summary>
        /// Reads, writes and deletes the baseline JSON text for a given directory. It is taken once
        /// from the factory in the constructor and used by every read, write and delete in this
        /// class.
        /// </summary>
        private ISnapshotData snapshotData;
        /// <summary>
        /// Older baseline location under the shared program-data path. A file here is only read and
        /// deleted, so that its content can be moved to the new location.
        /// </summary>
        private static string SNAPSHOT_BASELINE_OLD_DIR = Path.Combine(Util.ProgramDataLORRILIAPath, "Snapshot");
        /// <summary>
        /// Current baseline location under the user's application-data path. Every write and the
        /// normal reads use this directory, and GetInfoResetBaseline deletes from it.
        /// </summary>
        private static string SNAPSHOT_BASELINE_NEW_DIR = Path.Combine(Util.AppDataPath, @"LORRILIA\Local Store\Snapshot");

        /// <summary>
        /// Static, so all instances of this class share one lock object; GetMyLock hands this
        /// object to the base class.
        /// </summary>
        private static object snapshotLock = new object();

        #endregion

        #region Constructors

        public SnapshotMonitorBusiness(IDataFactory dataFactory)
            : base(dataFactory)
        {
            // Taken from the same factory passed to the base constructor. The memory and storage
            // loaders later build their own business objects from the inherited DataFactory rather
            // than from this field.
            this.snapshotData = dataFactory.GetSnapshotData();
        }

        public override Core.Helper.CustomFlags GetFlag()
        {
            return Core.Helper.CustomFlags.Checkup_ShowSnapshot;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initialize the baseline file by reading all the informations from the environment and writing it at the file.
        /// </summary>
        public SnapshotInfo InitBaselineFile()
        {
            SnapshotInfo snapshotInfo;
            // A baseline found at the old location is returned exactly as deserialized and has
            // already been copied to the new location. It is not rescanned, so no current values
            // or new flags are added on this path.
            SnapshotInfo ret = GetBaselineFromOldLocation();

            // A null from the move step means the old location held no text, so a fresh snapshot
            // of the machine is built instead.
            if (ret == null)
            {
                snapshotInfo = new SnapshotInfo();
                // The creation date is stamped before the scan, so the file written below records
                // when this baseline was taken.
                snapshotInfo.DateOfCreation = Util.GetFormattedDate(System.DateTime.Now);
                // Passing true makes every loader store what it finds as base values
                // (SetPropertyBaseValue) rather than current values.
                LoadSnapshotInfo(snapshotInfo, true);

                // Write failures are handled inside WriteBaselineFile. The freshly scanned object
                // is therefore still returned even if nothing reached disk.
                WriteBaselineFile(snapshotInfo);
                ret = snapshotInfo;
            }

            return ret;
        }

        private SnapshotInfo GetBaselineFromOldLocation()
        {
            SnapshotInfo info = null;
            // ReadBaselineFile returns the file text. A null or empty result is treated as no old
            // baseline, and the method returns null without touching either directory.
            string ret = snapshotData.ReadBaselineFile(SNAPSHOT_BASELINE_OLD_DIR);

            if (!string.IsNullOrEmpty(ret))
            {
                // The old file is deleted before the text is deserialized and written to the new
                // directory. After a successful move, later calls find nothing here and go
                // straight to the new location.
                snapshotData.DeleteBaselineFile(SNAPSHOT_BASELINE_OLD_DIR);
                info = Core.Helper.JsonHelper.FromJson<SnapshotInfo>(ret);
                // The deserialized object is serialized again by WriteBaselineFile, so the new
                // file holds JsonHelper's output rather than a byte-for-byte copy of the old text.
                WriteBaselineFile(info);
            }

            return info;
        }

        /// <summary>
        /// Supplies the shared static lock object to the base class.
        /// </summary>
        protected override object GetMyLock()
        {
            return snapshotLock;
        }

        /// <summary>
        /// Return the information about the Snapshot baseline informations.
        /// </summary>
        public SnapshotInfo GetInfoResetBaseline()
        {
            // Only the new-location file is removed. Once it is gone, GetInfo and
            // CheckBaseLineExists find no baseline and rebuild it through InitBaselineFile, which
            // would first take any file still present at the old location.
            snapshotData.DeleteBaselineFile(SNAPSHOT_BASELINE_NEW_DIR);
            return GetInformation(true);
        }

        /// <summary>
        /// Builds the result from the stored baseline. With no stored baseline it creates one, with
        /// all values as base values. Otherwise it deserializes the stored baseline and overlays
        /// the current machine state as current values beside the stored base values.
        /// </summary>
        protected override SnapshotInfo GetInfo()
        {
            SnapshotInfo snapshotInfo = null;

            // The read runs through the error handler's TryExecute. A null result here is what
            // sends control to InitBaselineFile.
            string ret = ErrorHandler.getInstance().TryExecute(() =>
            {
                return snapshotData.ReadBaselineFile(SNAPSHOT_BASELINE_NEW_DIR);
            });

            if (ret == null)
            {
                snapshotInfo = InitBaselineFile();
            }
            else
            {
                // The refreshed object is not written back. Devices found now but absent from the
                // baseline are added in memory with only current values, and the file keeps just
                // what was captured when the baseline was created.
                snapshotInfo = Core.Helper.JsonHelper.FromJson<SnapshotInfo>(ret);
                LoadSnapshotInfo(snapshotInfo, false);
            }

            return snapshotInfo;
        }

        /// <summary>
        /// Ensures a baseline file exists, using the same null test as GetInfo. When one has to be
        /// created, the SnapshotInfo returned by InitBaselineFile is discarded.
        /// </summary>
        public void CheckBaseLineExists()
        {
            string json = ErrorHandler.getInstance().TryExecute(() =>
            {
                return snapshotData.ReadBaselineFile(SNAPSHOT_BASELINE_NEW_DIR);
            });

            if (json == null)
            {
                InitBaselineFile();
            }
        }

        /// <summary>
        /// Loads the baseline informations of the Snapshot.
        /// </summary>
        private void LoadSnapshotInfo(SnapshotInfo snapshotInfo, bool isInitFile)
        {
            #region Initialize Collections 

            // Every collection must exist before its loader runs, because the loaders call ForEach
            // and Add on them. A deserialized baseline can leave a collection null when its JSON
            // lacks that member.
            if (snapshotInfo.HardDrives == null)
            {
                snapshotInfo.HardDrives = new List<SnapshotHardDriveInfo>();
            }

            if (snapshotInfo.Programs == null)
            {
                snapshotInfo.Programs = new List<SnapshotDeviceInfo>();
            }

            if (snapshotInfo.VideoCards == null)
            {
                snapshotInfo.VideoCards = new List<SnapshotDeviceInfo>();
            }

            if (snapshotInfo.Processors == null)
            {
                snapshotInfo.Processors = new List<SnapshotDeviceInfo>();
            }

            if (snapshotInfo.Memory == null)
            {
                snapshotInfo.Memory = new SnapshotMemoryInfo();
            }

            if (snapshotInfo.Motherboard == null)
            {
                snapshotInfo.Motherboard = new List<SnapshotDeviceInfo>();
            }

            if (snapshotInfo.Network == null)
            {
                snapshotInfo.Network = new List<SnapshotDeviceInfo>();
            }

            if (snapshotInfo.SoundCards == null)
            {
                snapshotInfo.SoundCards = new List<SnapshotDeviceInfo>();
            }

            if (snapshotInfo.StartupPrograms == null)
            {
                snapshotInfo.StartupPrograms = new List<SnapshotDeviceInfo>();
            }

            #endregion

            // Each loader returns its own flags, and they are OR-ed onto whatever ReturnCode
            // already holds, so flags already set on the object stay set. Exceptions raised while
            // scanning are handled inside each loader, so a failure in one category does not stop
            // the later ones.
            snapshotInfo.ReturnCode |= LoadStorageInfo(snapshotInfo.HardDrives, isInitFile);
            snapshotInfo.ReturnCode |= LoadInstalledProgramsInfo(snapshotInfo.Programs, isInitFile);
            snapshotInfo.ReturnCode |= LoadVideocardInfo(snapshotInfo.VideoCards, isInitFile);
            snapshotInfo.ReturnCode |= LoadProcessorInfo(snapshotInfo.Processors, isInitFile);
            snapshotInfo.ReturnCode |= LoadMemoryInfo(snapshotInfo.Memory, isInitFile);
            snapshotInfo.ReturnCode |= LoadMotherboardInfo(snapshotInfo.Motherboard, isInitFile);
            snapshotInfo.ReturnCode |= LoadNetworkInfo(snapshotInfo.Network, isInitFile);
            snapshotInfo.ReturnCode |= LoadSoundcardInfo(snapshotInfo.SoundCards, isInitFile);
            snapshotInfo.ReturnCode |= LoadStartupProgramsInfo(snapshotInfo.StartupPrograms, isInitFile);

            // IsValid comes from the base class. When it is false the inventory is still loaded,
            // but the result is additionally flagged DISABLED_BY_ADMINISTRATOR.
            if (!IsValid())
            {
                snapshotInfo.ReturnCode |= SnapshotInfo.SnapshotInfoReturnCode.DISABLED_BY_ADMINISTRATOR;                
            }

            // Masking with int.MaxValue keeps only the low 31 bits of the combined flags. Any flag
            // at bit 31 or above is cleared, and this happens after every loader and the IsValid
            // check have contributed.
            snapshotInfo.ReturnCode &= (SnapshotInfo.SnapshotInfoReturnCode)int.MaxValue;
        }

        /// <summary>
        /// Writes the information into the baseline file.
        /// </summary>
        private void WriteBaselineFile(SnapshotInfo snapshotInfo)
        {
            // The directory is created outside the try block, so a failure here propagates to the
            // caller. Serialization and write errors below are handled and not rethrown, so
            // callers cannot tell whether the file was written.
            DirectoryInfo snapshotDir = new DirectoryInfo(SNAPSHOT_BASELINE_NEW_DIR);
            if (!snapshotDir.Exists)
            {
                snapshotDir.Create();
            }

            try
            {
                string json = Core.Helper.JsonHelper.ToJson(snapshotInfo);
                // The whole SnapshotInfo, including any current values and flags it holds, is
                // serialized into one JSON string and passed with the target directory.
                snapshotData.WriteBaselineFile(json, SNAPSHOT_BASELINE_NEW_DIR);
            }
            catch (System.Exception exception)
            {
                Core.ErrorHandler.getInstance().Handle(exception);
            }
        }

        /// <summary>
        /// Merges the processors reported by ProcessorBusiness into the list by DeviceId. The
        /// outcome depends on the list after the scan: an empty list gives
        /// UNABLE_TO_READ_PROCESSORS, and a non-empty list with any caught exception gives
        /// INVALID_PROCESSORS_DATA. Otherwise the result is SUCCESS. Because baseline entries are
        /// never removed, a compare run whose scan throws still has a non-empty list and reports
        /// INVALID rather than UNABLE.
        /// </summary>
        private SnapshotInfo.SnapshotInfoReturnCode LoadProcessorInfo(List<SnapshotDeviceInfo> snapshotDevicesInfo, bool isInitFile)
        {
            bool bAux = true;
            SnapshotInfo.SnapshotInfoReturnCode ret = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;

            try
            {
                ProcessorBusiness processorBusiness = new ProcessorBusiness();

                List<CPUInfo> lstCpu = processorBusiness.GetInformation();
                // Clearing happens after GetInformation. If that call throws, existing entries
                // keep their previous current values and bAux becomes false. Entries not matched
                // by this scan stay in the list and are never removed.
                snapshotDevicesInfo.ForEach(p => p.ClearCurrentValues());

                SnapshotDeviceInfo snapshotDevice;
                foreach (CPUInfo cpu in lstCpu)
                {
                    try
                    {
                        // Matching uses DeviceId only, with no type-name check, so any entry in
                        // this list with the same id is reused.
                        snapshotDevice = snapshotDevicesInfo.FirstOrDefault(d => Core.Helper.StringHelper.Equals(d.DeviceId, cpu.DeviceID));
                        if (snapshotDevice == null)
                        {
                            // A processor not yet in the list is appended. Its DeviceId and type
                            // name are set only here, at creation, and are not rewritten on later
                            // runs.
                            snapshotDevice = new SnapshotDeviceInfo();
                            snapshotDevice.DeviceId = cpu.DeviceID;
                            snapshotDevice.DeviceTypeName = "SystemInfoProcessors";
                            snapshotDevicesInfo.Add(snapshotDevice);
                        }

                        // isInitFile picks the slot: base values when building a baseline, current
                        // values when comparing the machine against a stored one.
                        if (isInitFile)
                        {
                            snapshotDevice.SetPropertyBaseValue("Snapshot_Processor_Manufacturer", cpu.Manufacturer);
                            snapshotDevice.SetPropertyBaseValue("Snapshot_Processor_Cores", cpu.Core);
                            snapshotDevice.SetPropertyBaseValue("Snapshot_Processor_Name", cpu.Name);
                        }
                        else
                        {
                            snapshotDevice.SetPropertyValue("Snapshot_Processor_Manufacturer", cpu.Manufacturer);
                            snapshotDevice.SetPropertyValue("Snapshot_Processor_Cores", cpu.Core);
                            snapshotDevice.SetPropertyValue("Snapshot_Processor_Name", cpu.Name);
                        }
                    }
                    catch (System.Exception exception)
                    {
                        // A failure on one CPU is recorded in bAux and the loop continues with the
                        // next CPU. The entry may already have been added to the list before the
                        // exception.
                        ErrorHandler.getInstance().Handle(exception);
                        bAux = false;
                    }
                }
            }
            catch (System.Exception exception)
            {
                // Reached when the processor query itself fails. No CPU is processed, and the
                // status below then depends only on whether the list already held entries.
                ErrorHandler.getInstance().Handle(exception);
                bAux = false;
            }

            if (snapshotDevicesInfo != null && snapshotDevicesInfo.Count > 0)
            {
                if (!bAux)
                {
                    ret |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_PROCESSORS_DATA;
                }
            }
            else
            {
                ret |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_PROCESSORS;
            }

            return ret;
        }

        /// <summary>
        /// Fills the total machine memory on the memory object and one entry per physical module.
        /// The final status looks only at PhysicalMemories: if no module is listed,
        /// UNABLE_TO_READ_MEMORY is set even when the total was read successfully.
        /// </summary>
        private SnapshotInfo.SnapshotInfoReturnCode LoadMemoryInfo(SnapshotMemoryInfo snapshotMemoryInfo, bool isInitFile)
        {
            bool bAux = true;
            SnapshotInfo.SnapshotInfoReturnCode ret = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;

            try
            {
                // A new MemoryMonitorBusiness is built from the inherited DataFactory on every
                // call. If this throws, nothing below runs and bAux becomes false.
                MemoryInfo memoryInfo = new MemoryMonitorBusiness(DataFactory).GetInformation();
                snapshotMemoryInfo.ClearCurrentValues();
                // The type name is set on every run, replacing whatever value was deserialized.
                snapshotMemoryInfo.DeviceTypeName = "SystemInfoMemory";
                if (isInitFile)
                {
                    // The raw byte count is cast to decimal and converted by Util into a display
                    // unit. The stored value is that converted result, and the same conversion is
                    // used for both slots so base and current values stay comparable.
                    snapshotMemoryInfo.SetPropertyBaseValue("Snapshot_Memory_TotalMemory", Util.ConvertBytesToAppropriateUnit((decimal)memoryInfo.totalMachineMemory));
                }
                else
                {
                    snapshotMemoryInfo.SetPropertyValue("Snapshot_Memory_TotalMemory", Util.ConvertBytesToAppropriateUnit((decimal)memoryInfo.totalMachineMemory));
                }

                if (snapshotMemoryInfo.PhysicalMemories != null)
                {
                    snapshotMemoryInfo.PhysicalMemories.ForEach(m => m.ClearCurrentValues());
                }

                string deviceId;
                SnapshotDeviceInfo snapshotPhysicalMemory;
                foreach (PhysicalMemoryInfo pmemory in memoryInfo.lstPhysicalMemories)
                {
                    try
                    {
                        // The module id joins DeviceLocator and BankLabel with no separator. For
                        // example, DeviceLocator "DIMM1" and BankLabel "BANK 0" give the id
                        // "DIMM1BANK 0".
                        deviceId = pmemory.DeviceLocator + pmemory.BankLabel;
                        snapshotPhysicalMemory = snapshotMemoryInfo.GetPhysicalMemory(deviceId);
                        if (snapshotPhysicalMemory == null)
                        {
                            snapshotPhysicalMemory = new SnapshotDeviceInfo();
                            snapshotPhysicalMemory.DeviceId = deviceId;
                            snapshotPhysicalMemory.DeviceTypeName = "MemoryHeader";
                            // New modules are appended to PhysicalMemories with the type name
                            // MemoryHeader rather than the SystemInfoMemory name used for the
                            // parent object.
                            snapshotMemoryInfo.PhysicalMemories.Add(snapshotPhysicalMemory);
                        }

                        if (isInitFile)
                        {
                            snapshotPhysicalMemory.SetPropertyBaseValue("Snapshot_Memory_Manufacturer", pmemory.Manufacturer);
                            snapshotPhysicalMemory.SetPropertyBaseValue("Snapshot_Memory_SerialNumber", pmemory.SerialNumber);
                            snapshotPhysicalMemory.SetPropertyBaseValue("Snapshot_Memory_SlotSize", Util.ConvertBytesToAppropriateUnit((decimal)pmemory.Capacity));
                        }
                        else
                        {
                            snapshotPhysicalMemory.SetPropertyValue("Snapshot_Memory_Manufacturer", pmemory.Manufacturer);
                            snapshotPhysicalMemory.SetPropertyValue("Snapshot_Memory_SerialNumber", pmemory.SerialNumber);
                            snapshotPhysicalMemory.SetPropertyValue("Snapshot_Memory_SlotSize", Util.ConvertBytesToAppropriateUnit((decimal)pmemory.Capacity));
                        }
                    }
                    catch (System.Exception exception)
                    {
                        ErrorHandler.getInstance().Handle(exception);
                        bAux = false;
                    }
                }
            }
            catch (System.Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
                bAux = false;
            }

            // Unlike the other list-based loaders, this test reads the nested PhysicalMemories
            // list. A non-empty module list with any caught exception gives INVALID_MEMORY_DATA.
            if (snapshotMemoryInfo != null && snapshotMemoryInfo.PhysicalMemories.Count > 0)
            {
                if(!bAux){
                    ret |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_MEMORY_DATA;
                }
            }
            else
            {
                ret |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_MEMORY;
            }

            return ret;
        }

        /// <summary>
        /// This loader keeps no error flag of its own; caught exceptions are only handled. Its
        /// status comes from the source device list. A null or empty list gives
        /// UNABLE_TO_READ_HARDDRIVES. Any device whose ReturnCode contains every INVALID bit gives
        /// INVALID_HARDDRIVES_DATA. A machine reporting only removable devices therefore gets
        /// neither flag while adding no drives.
        /// </summary>
        private SnapshotInfo.SnapshotInfoReturnCode LoadStorageInfo(List<SnapshotHardDriveInfo> storageInfoList, bool isInitFile)
        {
            SnapshotInfo.SnapshotInfoReturnCode ret = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;
            List<StorageDeviceInfo> lstDevicesInfo = null;

            try
            {
                storageInfoList.ForEach(s => s.ClearCurrentValues());

                StorageDeviceMonitorBusiness storageMonitorBusiness = new StorageDeviceMonitorBusiness(DataFactory);
                // lstDevicesInfo is declared outside the try so the status check after the try can
                // still see it. It stays null if construction or GetInformation throws.
                lstDevicesInfo = storageMonitorBusiness.GetInformation();

                SnapshotHardDriveInfo snapshotHardDriveInfo;
                SnapshotDeviceInfo snapshotPartition;
                // Removable devices are skipped, so they never enter the baseline or get current
                // values.
                foreach (StorageDeviceInfo storageDeviceInfo in lstDevicesInfo.Where(s => !s.Removable))
                {
                    try
                    {
                        // Drives match on both the SystemInfoHD type name and DeviceId.
                        snapshotHardDriveInfo = storageInfoList.FirstOrDefault(d => Core.Helper.StringHelper.Equals(d.DeviceTypeName, "SystemInfoHD") && Core.Helper.StringHelper.Equals(d.DeviceId, storageDeviceInfo.DeviceID));
                        if (snapshotHardDriveInfo == null)
                        {
                            snapshotHardDriveInfo = new SnapshotHardDriveInfo();
                            snapshotHardDriveInfo.DeviceId = storageDeviceInfo.DeviceID;
                            snapshotHardDriveInfo.DeviceTypeName = "SystemInfoHD";
                            storageInfoList.Add(snapshotHardDriveInfo);
                        }

                        // Partitions is created when null, before the ForEach and Add calls below
                        // rely on it.
                        if (snapshotHardDriveInfo.Partitions == null)
                        {
                            snapshotHardDriveInfo.Partitions = new List<SnapshotDeviceInfo>();
                        }

                        if (isInitFile)
                        {
                            snapshotHardDriveInfo.SetPropertyBaseValue("Snapshot_HardDrive_Name", storageDeviceInfo.Caption);
                            snapshotHardDriveInfo.SetPropertyBaseValue("Snapshot_HardDrive_Capacity", Util.ConvertBytesToAppropriateUnit(storageDeviceInfo.Size));
                        }
                        else
                        {
                            snapshotHardDriveInfo.SetPropertyValue("Snapshot_HardDrive_Name", storageDeviceInfo.Caption);
                            snapshotHardDriveInfo.SetPropertyValue("Snapshot_HardDrive_Capacity", Util.ConvertBytesToAppropriateUnit(storageDeviceInfo.Size));
                        }

                        // Partition current values are cleared here only for drives present in
                        // this scan, after the drive's own values have been written.
                        snapshotHardDriveInfo.Partitions.ForEach(p => p.ClearCurrentValues());

                        foreach (LogicalDiskInfo logicalDisk in storageDeviceInfo.LogicalDisks)
                        {
                            try
                            {
                                // Partitions match on the PARTITION type name and the logical
                                // disk's DeviceID within their own drive only. The same logical id
                                // under two drives therefore yields two entries.
                                snapshotPartition = snapshotHardDriveInfo.Partitions.FirstOrDefault(p => Core.Helper.StringHelper.Equals(p.DeviceTypeName, "PARTITION") && Core.Helper.StringHelper.Equals(p.DeviceId, logicalDisk.DeviceID));
                                if (snapshotPartition == null)
                                {
                                    snapshotPartition = new SnapshotDeviceInfo();
                                    snapshotPartition.DeviceId = logicalDisk.DeviceID;
                                    snapshotPartition.DeviceTypeName = "PARTITION";
                                    snapshotHardDriveInfo.Partitions.Add(snapshotPartition);
                                }

                                if (isInitFile)
                                {
                                    snapshotPartition.SetPropertyBaseValue("Snapshot_HardDrive_Name", logicalDisk.Caption);
                                    snapshotPartition.SetPropertyBaseValue("Snapshot_HardDrive_Capacity", Util.ConvertBytesToAppropriateUnit((decimal)logicalDisk.Size));
                                    // A logical disk whose file system is RAW gets no free-space
                                    // value, although its name and capacity are still stored. The
                                    // non-RAW branch below applies the same rule to current
                                    // values.
                                    if (!Core.Helper.StringHelper.Equals(logicalDisk.FileSystem, "RAW"))
                                    {
                                        snapshotPartition.SetPropertyBaseValue("Snapshot_HardDrive_VolumeFreeSpace", Util.ConvertBytesToAppropriateUnit((decimal)logicalDisk.FreeSpace));
                                    }
                                }
                                else
                                {
                                    snapshotPartition.SetPropertyValue("Snapshot_HardDrive_Name", logicalDisk.Caption);
                                    snapshotPartition.SetPropertyValue("Snapshot_HardDrive_Capacity", Util.ConvertBytesToAppropriateUnit((decimal)logicalDisk.Size));
                                    if (!Core.Helper.StringHelper.Equals(logicalDisk.FileSystem, "RAW"))
                                    {
                                        snapshotPartition.SetPropertyValue("Snapshot_HardDrive_VolumeFreeSpace", Util.ConvertBytesToAppropriateUnit((decimal)logicalDisk.FreeSpace));
                                    }
                                }
                            }
                            catch (System.Exception exception)
                            {
                                // A failing partition is handled and skipped without affecting the
                                // returned flags, and the drive's remaining partitions still load.
                                ErrorHandler.getInstance().Handle(exception);
                            }
                        }
                    }
                    catch (System.Exception exception)
                    {
                        // A failing drive is handled and skipped; later drives in the list are
                        // still processed.
                        ErrorHandler.getInstance().Handle(exception);
                    }
                }
            }
            catch (System.Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
            }

            if (lstDevicesInfo != null && lstDevicesInfo.Count > 0)
            {
                // The test requires every bit of INVALID to be present in a device's ReturnCode,
                // not just any of them. One such device anywhere in the unfiltered list, removable
                // or not, sets the flag.
                if (lstDevicesInfo.Any(d => (d.ReturnCode & StorageDeviceInfo.StorageDeviceInfoReturnCode.INVALID) == StorageDeviceInfo.StorageDeviceInfoReturnCode.INVALID))
                {
                    ret |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_HARDDRIVES_DATA;
                }
            }
            else
            {
                ret |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_HARDDRIVES;
            }

            return ret;
        }

        /// <summary>
        /// Motherboards are keyed by the SerialNumber entry of each property dictionary and are
        /// also matched on type name. Reading a missing key throws KeyNotFoundException. The
        /// per-item handler catches it, which leads to INVALID_MOTHERBOARD_DATA whenever the list
        /// is non-empty.
        /// </summary>
        private SnapshotInfo.SnapshotInfoReturnCode LoadMotherboardInfo(List<SnapshotDeviceInfo> motherboards, bool isInitFile)
        {
            bool bAux = true;
            SnapshotInfo.SnapshotInfoReturnCode ret = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;

            try
            {
                motherboards.ForEach(m => m.ClearCurrentValues());

                // Each dictionary describes one board. Every key read below must be present, or
                // that board's processing stops at the first missing key.
                List<Dictionary<string, string>> mdInfo = Motherboard.GetMotherboard();

                SnapshotDeviceInfo snapInfo;
                foreach (Dictionary<string, string> properties in mdInfo)
                {
                    try
                    {
                        // Two boards reporting the same serial number resolve to one entry, and
                        // the later board's values overwrite the earlier's.
                        snapInfo = motherboards.FirstOrDefault(d => Core.Helper.StringHelper.Equals("SystemInfoMotherboard", d.DeviceTypeName) && Core.Helper.StringHelper.Equals(d.DeviceId, properties["SerialNumber"]));
                        if (snapInfo == null)
                        {
                            snapInfo = new SnapshotDeviceInfo();
                            snapInfo.DeviceId = properties["SerialNumber"];
                            snapInfo.DeviceTypeName = "SystemInfoMotherboard";
                            motherboards.Add(snapInfo);
                        }

                        if (isInitFile)
                        {
                            snapInfo.SetPropertyBaseValue("Snapshot_Motherboard_Manufacturer", properties["Manufacturer"]);
                            snapInfo.SetPropertyBaseValue("Snapshot_Motherboard_Version", properties["SMVersion"]);
                            snapInfo.SetPropertyBaseValue("Snapshot_Motherboard_Product", properties["Product"]);
                            // The serial number is stored both as the entry's DeviceId and as a
                            // displayed property, so a change in serial shows up as a new entry
                            // rather than a changed value.
                            snapInfo.SetPropertyBaseValue("Snapshot_Motherboard_SerialNumber", properties["SerialNumber"]);
                            snapInfo.SetPropertyBaseValue("Snapshot_Motherboard_BIOSVersion", properties["BIOSVersion"]);
                            snapInfo.SetPropertyBaseValue("Snapshot_Motherboard_BIOSReleaseDate", properties["ReleaseDate"]);
                            snapInfo.SetPropertyBaseValue("Snapshot_Motherboard_BIOSVendor", properties["Vendor"]);
                        }
                        else
                        {
                            snapInfo.SetPropertyValue("Snapshot_Motherboard_Manufacturer", properties["Manufacturer"]);
                            snapInfo.SetPropertyValue("Snapshot_Motherboard_Version", properties["SMVersion"]);
                            snapInfo.SetPropertyValue("Snapshot_Motherboard_Product", properties["Product"]);
                            snapInfo.SetPropertyValue("Snapshot_Motherboard_SerialNumber", properties["SerialNumber"]);
                            snapInfo.SetPropertyValue("Snapshot_Motherboard_BIOSVersion", properties["BIOSVersion"]);
                            snapInfo.SetPropertyValue("Snapshot_Motherboard_BIOSReleaseDate", properties["ReleaseDate"]);
                            snapInfo.SetPropertyValue("Snapshot_Motherboard_BIOSVendor", properties["Vendor"]);
                        }
                    }
                    catch (System.Exception exception)
                    {
                        ErrorHandler.getInstance().Handle(exception);
                        bAux = false;
                    }
                }
            }
            catch (System.Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
                bAux = false;
            }

            // The status reads the snapshot list, so in compare mode baseline boards keep it
            // non-empty even when the scan returned nothing.
            if (motherboards != null && motherboards.Count > 0)
            {
                if (!bAux)
                {
                    ret |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_MOTHERBOARD_DATA;
                }
            }
            else
            {
                ret |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_MOTHERBOARD;
            }

            return ret;
        }

        private SnapshotInfo.SnapshotInfoReturnCode LoadVideocardInfo(List<SnapshotDeviceInfo> videoCardList, bool isInitFile)
        {
            bool bAux = true;
            SnapshotInfo.SnapshotInfoReturnCode ret = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;

            try
            {
                // Existing entries are cleared before GetVideoCard runs, so if that call throws,
                // every entry is left with cleared current values.
                videoCardList.ForEach(v => v.ClearCurrentValues());

                List<Dictionary<string, string>> videoCardDict = VideoCard.GetVideoCard();

                SnapshotDeviceInfo snapshotVideoCard;
                foreach (Dictionary<string, string> properties in videoCardDict)
                {
                    try
                    {
                        // The id combines Name and PNPDeviceID with a "|" between them. For
                        // example, Name "Card" and PNPDeviceID "PCI\X" give "Card|PCI\X". The
                        // displayed name comes from a different key, VideoCardName.
                        snapshotVideoCard = videoCardList.FirstOrDefault(d => Core.Helper.StringHelper.Equals(d.DeviceTypeName, "SystemInfoVideoCard") && Core.Helper.StringHelper.Equals(d.DeviceId, properties["Name"] + "|" + properties["PNPDeviceID"]));
                        if (snapshotVideoCard == null)
                        {
                            snapshotVideoCard = new SnapshotDeviceInfo();
                            snapshotVideoCard.DeviceId = properties["Name"] + "|" + properties["PNPDeviceID"];
                            snapshotVideoCard.DeviceTypeName = "SystemInfoVideoCard";
                            videoCardList.Add(snapshotVideoCard);
                        }
                        else
                        {
                            snapshotVideoCard.ClearCurrentValues();
                        }

                        if (isInitFile)
                        {
                            snapshotVideoCard.SetPropertyBaseValue("Snapshot_Videocard_Name", properties["VideoCardName"]);
                            snapshotVideoCard.SetPropertyBaseValue("Snapshot_Videocard_CardMemory", properties["VideoCardMemory"]);
                            snapshotVideoCard.SetPropertyBaseValue("Snapshot_Videocard_DriverVersion", properties["DriverVersionOnly"]);
                            snapshotVideoCard.SetPropertyBaseValue("Snapshot_Videocard_Provider", properties["DriverProvider"]);
                        }
                        else
                        {
                            snapshotVideoCard.SetPropertyValue("Snapshot_Videocard_Name", properties["VideoCardName"]);
                            snapshotVideoCard.SetPropertyValue("Snapshot_Videocard_CardMemory", properties["VideoCardMemory"]);
                            snapshotVideoCard.SetPropertyValue("Snapshot_Videocard_DriverVersion", properties["DriverVersionOnly"]);
                            snapshotVideoCard.SetPropertyValue("Snapshot_Videocard_Provider", properties["DriverProvider"]);
                        }
                    }
                    catch (System.Exception exception)
                    {
                        ErrorHandler.getInstance().Handle(exception);
                        bAux = false;
                    }
                }
            }
            catch (System.Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
                bAux = false;
            }

            // An empty list after the scan gives UNABLE_TO_READ_VIDEO_CARDS; a non-empty list with
            // any caught error gives INVALID_VIDEO_CARDS_DATA.
            if (videoCardList != null && videoCardList.Count > 0)
            {
                if (!bAux)
                {
                    ret |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_VIDEO_CARDS_DATA;
                }
            }
            else
            {
                ret |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_VIDEO_CARDS;
            }

            return ret;
        }

        private SnapshotInfo.SnapshotInfoReturnCode LoadSoundcardInfo(List<SnapshotDeviceInfo> snapshotDevicesInfo, bool isInitFile)
        {
            bool bAux = true;
            SnapshotInfo.SnapshotInfoReturnCode ret = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;

            try
            {
                // The sound card list is read before existing entries are cleared. If the read
                // throws, nothing is cleared and bAux becomes false.
                List<Dictionary<string, string>> lstSoundCardDict = SoundCard.GetSoundCard();
                snapshotDevicesInfo.ForEach(s => s.ClearCurrentValues());

                SnapshotDeviceInfo item;
                foreach (Dictionary<string, string> properties in lstSoundCardDict)
                {
                    try
                    {
                        // Sound cards match on type name plus the DeviceID key of the property
                        // dictionary.
                        item = snapshotDevicesInfo.FirstOrDefault(d => Core.Helper.StringHelper.Equals(d.DeviceTypeName, "SystemInfoSoundCard") && Core.Helper.StringHelper.Equals(d.DeviceId, properties["DeviceID"]));
                        if (item == null)
                        {
                            item = new SnapshotDeviceInfo();
                            item.DeviceId = properties["DeviceID"];
                            item.DeviceTypeName = "SystemInfoSoundCard";
                            snapshotDevicesInfo.Add(item);
                        }
                        else
                        {
                            item.ClearCurrentValues();
                        }

                        if (isInitFile)
                        {
                            item.SetPropertyBaseValue("Snapshot_Soundcard_Name", properties["Name"]);
                            item.SetPropertyBaseValue("Snapshot_Soundcard_DriverProvider", properties["DriverProvider"]);
                            item.SetPropertyBaseValue("Snapshot_Soundcard_DriverVersion", properties["DriverVersion"]);
                        }
                        else
                        {
                            item.SetPropertyValue("Snapshot_Soundcard_Name", properties["Name"]);
                            item.SetPropertyValue("Snapshot_Soundcard_DriverProvider", properties["DriverProvider"]);
                            item.SetPropertyValue("Snapshot_Soundcard_DriverVersion", properties["DriverVersion"]);
                        }
                    }
                    catch (System.Exception exception)
                    {
                        ErrorHandler.getInstance().Handle(exception);
                        bAux = false;
                    }
                }
            }
            catch (System.Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
                bAux = false;
            }

            // Only a null list sets UNABLE_TO_READ_SOUND_CARDS. Unlike the processor, video and
            // network loaders, an empty list after the scan produces no flag here.
            if (snapshotDevicesInfo != null)
            {
                if (!bAux)
                {
                    ret |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_SOUND_CARDS_DATA;
                }
            }
            else
            {
                ret |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_SOUND_CARDS;
            }

            return ret;
        }

        private SnapshotInfo.SnapshotInfoReturnCode LoadNetworkInfo(List<SnapshotDeviceInfo> snapshotDevicesInfo, bool isInitFile)
        {
            List<InternetConnection> lstInternetConnections = null;
            bool bAux = true;
            SnapshotInfo.SnapshotInfoReturnCode ret = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;

            try
            {
                // The whole connection list is fetched and then narrowed by the filter below,
                // before any baseline entry is cleared or matched.
                lstInternetConnections = new InternetConnectionBusiness().GetInternetConnections();

                //TIRA ADAPTADORES DE REDE Q NÃO POSSUEM TAGS.
                lstInternetConnections = lstInternetConnections.Where(d => !string.IsNullOrEmpty(d.DeviceName)
                                                                        && !string.IsNullOrEmpty(d.DriverProvider)
                                                                        && !string.IsNullOrEmpty(d.DriverVersion)
                                                                       ).ToList();

                // Adapters dropped by the filter are never matched. Their baseline entries stay in
                // the list with current values cleared rather than refreshed.
                snapshotDevicesInfo.ForEach(n => n.ClearCurrentValues());

                SnapshotDeviceInfo item;
                foreach (InternetConnection adapter in lstInternetConnections)
                {
                    try
                    {
                        // Adapters are keyed by DeviceName alone, with no type-name check. Two
                        // adapters sharing a name map to one entry, and the second overwrites the
                        // first's values.
                        item = snapshotDevicesInfo.FirstOrDefault(d => Core.Helper.StringHelper.Equals(d.DeviceId, adapter.DeviceName));
                        if (item == null)
                        {
                            item = new SnapshotDeviceInfo();
                            item.DeviceId = adapter.DeviceName;
                            item.DeviceTypeName = "SystemInfoNetworkCard";
                            snapshotDevicesInfo.Add(item);
                        }
                        else
                        {
                            item.ClearCurrentValues();
                        }

                        if (isInitFile)
                        {
                            item.SetPropertyBaseValue("Snapshot_Networkcard_Name", adapter.DeviceName);
                            item.SetPropertyBaseValue("Snapshot_Networkcard_DriverProvider", adapter.DriverProvider);
                            item.SetPropertyBaseValue("Snapshot_Networkcard_DriverVersion", adapter.DriverVersion);
                        }
                        else
                        {
                            item.SetPropertyValue("Snapshot_Networkcard_Name", adapter.DeviceName);
                            item.SetPropertyValue("Snapshot_Networkcard_DriverProvider", adapter.DriverProvider);
                            item.SetPropertyValue("Snapshot_Networkcard_DriverVersion", adapter.DriverVersion);
                        }
                    }
                    catch (System.Exception exception)
                    {
                        ErrorHandler.getInstance().Handle(exception);
                        bAux = false;
                    }
                }
            }
            catch (System.Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
                bAux = false;
            }

            // An empty list after the scan gives UNABLE_TO_READ_NETWORK; otherwise any caught
            // error gives INVALID_NETWORK_DATA.
            if (snapshotDevicesInfo != null && snapshotDevicesInfo.Count > 0)
            {
                if (!bAux)
                {
                    ret |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_NETWORK_DATA;
                }
            }
            else
            {
                ret |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_NETWORK;
            }

            return ret;
        }

        private SnapshotInfo.SnapshotInfoReturnCode LoadInstalledProgramsInfo(List<SnapshotDeviceInfo> programsList, bool isInitFile)
        {
            bool bAux = true;
            SnapshotInfo.SnapshotInfoReturnCode ret = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;

            try
            {
                programsList.ForEach(p => p.ClearCurrentValues());
                // Programs are ordered by Name, so entries new to this list are appended in
                // alphabetical order after the existing baseline entries.
                IOrderedEnumerable<SoftwareChange> installedSoftware = ConfHistorySoftwareChangeBusiness.GetCurrentSoftwareFromRegistry().OrderBy(s => s.Name);

                SnapshotDeviceInfo item;
                foreach (SoftwareChange properties in installedSoftware)
                {
                    try
                    {
                        // Keyed by type name and program Name. Several installs with the same Name
                        // collapse into one entry, and the last in sorted order supplies the
                        // values; OrderBy keeps registry order among equal names.
                        item = programsList.FirstOrDefault(d => Core.Helper.StringHelper.Equals("SystemInfoInstalledPrograms", d.DeviceTypeName) && Core.Helper.StringHelper.Equals(d.DeviceId, properties.Name));
                        if (item == null)
                        {
                            item = new SnapshotDeviceInfo();
                            item.DeviceTypeName = "SystemInfoInstalledPrograms";
                            item.DeviceId = properties.Name;
                            programsList.Add(item);
                        }

                        if (isInitFile)
                        {
                            item.SetPropertyBaseValue("Snapshot_InstalledPrograms_Name", properties.Name);
                            item.SetPropertyBaseValue("Snapshot_InstalledPrograms_Publisher", properties.Publisher);
                            item.SetPropertyBaseValue("Snapshot_InstalledPrograms_Version", properties.Version);
                        }
                        else
                        {
                            item.SetPropertyValue("Snapshot_InstalledPrograms_Name", properties.Name);
                            item.SetPropertyValue("Snapshot_InstalledPrograms_Publisher", properties.Publisher);
                            item.SetPropertyValue("Snapshot_InstalledPrograms_Version", properties.Version);
                        }
                    }
                    catch (System.Exception exception)
                    {
                        ErrorHandler.getInstance().Handle(exception);
                        bAux = false;
                    }
                }
            }
            catch (System.Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
                bAux = false;
            }

            // An empty program list after the scan gives UNABLE_TO_READ_PROGRAMS; a non-empty one
            // with any caught error gives INVALID_PROGRAMS_DATA.
            if (programsList != null && programsList.Count > 0)
            {
                if (!bAux)
                {
                    ret |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_PROGRAMS_DATA;
                }
            }
            else
            {
                ret |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_PROGRAMS;
            }

            return ret;
        }

        private SnapshotInfo.SnapshotInfoReturnCode LoadStartupProgramsInfo(List<SnapshotDeviceInfo> snapshotDevicesInfo, bool isInitFile)
        {
            bool bAux = true;
            SnapshotInfo.SnapshotInfoReturnCode ret = SnapshotInfo.SnapshotInfoReturnCode.SUCCESS;

            try
            {
                // The sort by Caption runs when ToList executes, inside the outer try. A record
                // without a Caption key therefore fails the whole read, no entry is cleared or
                // refreshed, and bAux becomes false.
                List<Dictionary<string, string>> lstStartupPrograms = StartupPrograms.GetStartupProgramsFromRegistry()
                                                                                     .OrderBy(s => s["Caption"]).ToList();
                snapshotDevicesInfo.ForEach(p => p.ClearCurrentValues());

                SnapshotDeviceInfo item;
                foreach (Dictionary<string, string> properties in lstStartupPrograms)
                {
                    try
                    {
                        // Entries are keyed by the Command string, so two captions launching the
                        // same command share one entry and the later caption wins.
                        item = snapshotDevicesInfo.FirstOrDefault(d => Core.Helper.StringHelper.Equals(d.DeviceId, properties["Command"]));
                        if (item == null)
                        {
                            item = new SnapshotDeviceInfo();
                            item.DeviceId = properties["Command"];
                            item.DeviceTypeName = "SystemInfoStartupPrograms";
                            snapshotDevicesInfo.Add(item);
                        }
                        else
                        {
                            item.ClearCurrentValues();
                        }

                        if (isInitFile)
                        {
                            item.SetPropertyBaseValue("Snapshot_StartupPrograms_Name", properties["Caption"]);
                            // The command is stored both as the entry's DeviceId and as the
                            // displayed path. A changed command therefore appears as a new entry,
                            // not as a changed path.
                            item.SetPropertyBaseValue("Snapshot_StartupPrograms_Path", properties["Command"]);
                        }
                        else
                        {
                            item.SetPropertyValue("Snapshot_StartupPrograms_Name", properties["Caption"]);
                            item.SetPropertyValue("Snapshot_StartupPrograms_Path", properties["Command"]);
                        }
                    }
                    catch (System.Exception exception)
                    {
                        ErrorHandler.getInstance().Handle(exception);
                        bAux = false;
                    }
                }
            }
            catch (System.Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
                bAux = false;
            }

            // As with sound cards, an empty list produces no UNABLE flag; only a null list sets
            // UNABLE_TO_READ_STARTUP_PROGRAMS.
            if (snapshotDevicesInfo != null)
            {
                if (!bAux)
                {
                    ret |= SnapshotInfo.SnapshotInfoReturnCode.INVALID_STARTUP_PROGRAMS_DATA;
                }
            }
            else
            {
                ret |= SnapshotInfo.SnapshotInfoReturnCode.UNABLE_TO_READ_STARTUP_PROGRAMS;
            }

            return ret;
        }

        #endregion

    }
}
