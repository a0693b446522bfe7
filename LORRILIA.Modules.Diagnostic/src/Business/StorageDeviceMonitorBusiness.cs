/*
 * Builds the storage-device list for a disk monitor. GetInfo reads disks through
 * IStorageDeviceData and turns each disk with a nonzero size into a StorageDeviceInfo. Each device
 * gets one LogicalDiskInfo per partition, plus an extra entry for large unallocated space. Fixed,
 * non-special partitions get low-free-space alerts from GetAlert. The private helpers work out
 * captions, serial numbers and special-partition names, and GetReturnCode ORs read-failure flags
 * into each device. GetMainAlert then compares the produced alerts with a known list, marks new
 * ones and picks one to surface, preferring a critical one.
 */
using LORRILIA.Core;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Diagnostic.DataInterface;
using LORRILIA.Modules.Diagnostic.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DiskPartitionInterface;

namespace LORRILIA.Modules.Diagnostic.Business
{
    /// <summary>
    /// Derives from MonitorAlertBusiness with List&lt;StorageDeviceInfo&gt; as its result type,
    /// which is what GetInfo returns and GetMainAlert receives.
    /// </summary>
    class StorageDeviceMonitorBusiness : MonitorAlertBusiness<List<StorageDeviceInfo>>
    {
        /// <summary>
        /// Free-space percentage at or below which an alert is Critical; GetAlert compares it
        /// against the unrounded percentage.
        /// </summary>
        private const double FULL = 9.5;
        /// <summary>
        /// Free-space percentage at or below which any alert is raised; GetAlert compares it
        /// against the percentage after Convert.ToInt32 rounding.
        /// </summary>
        private const double ALMOST_FULL = 15;
        /// <summary>
        /// Description strings that GetAlert picks for critical and non-critical alerts.
        /// </summary>
        private const string ALERT_FULL_HD = "AlertHDSpaceMsg2_Critical";
        private const string ALERT_ALMOST_FULL_HD = "AlertHDSpaceMsg2_NonCritical";
        /// <summary>
        /// Volume label that GetAlert excludes from free-space alerts.
        /// </summary>
        private const string EVRITRA_RECOVERY_PARTITION = "EVRITRA_RECOVERY";
        /// <summary>
        /// 200 × 1024 × 1024 bytes; GPT Microsoft Reserved partitions at least this long are
        /// described as ExpressCache.
        /// </summary>
        private const long EXPRESS_CACHE_PARTITION_MIN_SIZE = 209715200;
        /// <summary>
        /// Static, so every instance of this class hands out the same lock object through
        /// GetMyLock.
        /// </summary>
        private static object storageLock = new object();
        private IStorageDeviceData storageDeviceData;

        public StorageDeviceMonitorBusiness(IDataFactory dataFactory) : base(dataFactory) 
        {
            // Fetched once per instance; every GetInfo call reads disks through this same data
            // object.
            storageDeviceData = dataFactory.GetStorageDeviceData();
        }

        protected override object GetMyLock()
        {
            return storageLock;
        }

        public override Alert GetMainAlert(List<Alert> alerts, List<StorageDeviceInfo> result)
        {
            Alert mainAlert = null;
            bool foundCriticalAlert = false;

            // A null or empty result returns null without touching the alerts.
            if(result != null && result.Count  > 0)
            {
                // First pass: any produced alert whose Id is absent from the known alerts list is
                // flagged new, matching by Id only. When alerts is null, nothing is flagged and no
                // main alert is chosen.
                foreach(var storageDevice in result)
                {
                    foreach (var logicalDisk in storageDevice.LogicalDisks) 
                   {
                        if(logicalDisk.Alert != null && alerts != null)
                        {
                            if(!alerts.Any(alert => StringHelper.Equals(alert.Id, logicalDisk.Alert.Id)))
                            {
                                logicalDisk.Alert.IsNewAlert = true;
                            }
                        }
                    }
                }

                // Second pass: alerts whose Id matches a known alert with RemindMeType above -1
                // are skipped. Among the rest, the first Critical alert wins and stops both loops;
                // otherwise the first non-critical one seen is kept. Example: NonCritical A then
                // Critical B returns B; NonCritical A then NonCritical C returns A.
                foreach (var storageDevice in result)
                {
                    foreach (var logicalDisk in storageDevice.LogicalDisks)
                    {
                        if (logicalDisk.Alert != null && alerts != null)
                        {
                            if (!alerts.Any(alert => alert.RemindMeType > -1 && StringHelper.Equals(alert.Id, logicalDisk.Alert.Id)))
                            {
                                if (logicalDisk.Alert.Type == "Critical")
                                {
                                    mainAlert = logicalDisk.Alert;
                                    foundCriticalAlert = true;
                                    // Leaves only the partition loop; the flag below stops the
                                    // device loop as well.
                                    break;
                                } 
                                else if(mainAlert == null) 
                                {
                                    mainAlert = logicalDisk.Alert;
                                }
                            }
                        }
                    }

                    if (foundCriticalAlert)
                    {
                        break;
                    }
                }
            }

            return mainAlert;
        }

        public override CustomFlags GetFlag()
        {
            return CustomFlags.System_ShowStorageDevices;
        }

        /// <summary>
        /// Whole-number form; same as calling with precision 0.
        /// </summary>
        public String ConvertToGBs(String size)
        {
            return ConvertToGBs(size, 0);
        }

        /// <summary>
        /// Parses a byte count given as text, divides it by SizeUnit.GB and formats it with the
        /// requested decimals. For example, a size of 1.5 × SizeUnit.GB at precision 1 gives "1.5".
        /// Negative precision is clamped to 0. If conversion throws, the error goes to ErrorHandler
        /// and the input text is returned unchanged.
        /// </summary>
        public String ConvertToGBs(String size, int precision)
        {
            if (precision < 0)
            {
                precision = 0;
            }

            String result = size;
            try
            {
                decimal aux = Convert.ToDecimal(size);
                aux /= SizeUnit.GB;
                result = aux.ToString("F" + precision.ToString());
            }
            catch (Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
            }

            return result;
        }

        /// <summary>
        /// Returns false unconditionally. GetReturnCode checks base.IsValid() instead, so this
        /// override does not decide the DISABLED_BY_ADMINISTRATOR flag.
        /// </summary>
        public override bool IsValid()
        {
            return false;
        }

        protected override List<StorageDeviceInfo> GetInfo()
        {   
            // Declared outside the try, so devices gathered before an exception are still
            // returned.
            List<StorageDeviceInfo> storageDevices = new List<StorageDeviceInfo>();
            // Used only for the Contains test that marks the disk holding the system directory as
            // Primary.
            string systemDir = Environment.SystemDirectory;
            try
            {
                List<Disk> disks = storageDeviceData.GetDisks();

                // OrderBy on a bool puts false first, so non-hotplug disks come before hotplug
                // ones, each group in DiskIndex order. The storageDevices[0] fallback below relies
                // on this order.
                disks = disks.OrderBy(d => d.DeviceHotplug).ThenBy(d => d.DiskIndex).ToList();

                foreach (var disk in disks)
                {
                    // Disks reporting a size of zero are left out entirely.
                    if (disk.DiskSize > 0)
                    {
                        String caption = GetCaption(disk);
                        String serialNumber = GetSerialNumber(disk);

                        // DeviceID joins caption and serial with a space, e.g. "Acme X1" and
                        // "AB12" give "Acme X1 AB12". It prefixes every logical disk's DeviceID
                        // and so every alert Id. The device's FreeSpace is the disk's unallocated
                        // space as text.
                        StorageDeviceInfo storageDeviceInfo = new StorageDeviceInfo
                        {
                            Caption = caption,
                            DeviceID = caption + (String.IsNullOrEmpty(serialNumber) ? "" : " " + serialNumber),
                            FreeSpace = disk.UnallocatedSpace.ToString(),
                            Removable = (disk.DeviceHotplug || disk.MediaRemovable),
                            Manufacturer = disk.Vendor,
                            FirmwareRevision = disk.ProductRevision,
                            Model = disk.ProductId,
                            SerialNumber = serialNumber,
                            Size = disk.DiskSize.ToString(),
                            Primary = false,
                            LogicalDisks = new List<LogicalDiskInfo>()
                        };

                        foreach (DiskPartitionInterface.Partition partition in disk.Partitions)
                        {
                            LogicalDiskInfo logicalDisk = new LogicalDiskInfo();
                            logicalDisk.BootVolume = partition.BootIndicator;
                            // Partition IDs are the device ID, ":::" and the partition number,
                            // e.g. "Acme X1 AB12:::2".
                            logicalDisk.DeviceID = storageDeviceInfo.DeviceID + ":::" + partition.PartitionNumber;
                            String specialPartitionDescription = GetSpecialPartitionDescription(partition);
                            bool isSpecialPartition = !String.IsNullOrEmpty(specialPartitionDescription);
                            logicalDisk.Caption = GetCaptionFromLogicalDisk(partition, specialPartitionDescription);

                            // A partition with no volume or no file system is reported as RAW,
                            // sized by the partition length. GetAlert skips RAW, so such
                            // partitions never get alerts. VolumeName falls back to the caption.
                            if (partition.Volume == null || String.IsNullOrEmpty(partition.Volume.FileSystem))
                            {
                                logicalDisk.FileSystem = "RAW";
                                logicalDisk.Size = partition.PartitionLength;

                                if (partition.Volume != null)
                                {
                                    logicalDisk.FreeSpace = (long)partition.Volume.FreeSpace;
                                }
                                else
                                {
                                    logicalDisk.FreeSpace = 0;
                                }

                                logicalDisk.VolumeName = logicalDisk.Caption;
                            }
                            else
                            {
                                // Mounted volumes report the volume's own capacity, free space and
                                // label.
                                logicalDisk.FileSystem = partition.Volume.FileSystem;
                                logicalDisk.FreeSpace = (long)partition.Volume.FreeSpace;
                                logicalDisk.Size = (long)partition.Volume.Capacity;
                                logicalDisk.VolumeName = partition.Volume.Label;

                                // The caption is normally a drive letter such as "C:"; a system
                                // directory of "C:\Windows\system32" contains it, which makes this
                                // device Primary.
                                if (systemDir.Contains(logicalDisk.Caption))
                                {
                                    storageDeviceInfo.Primary = true;
                                }
                            }

                            // Removable devices and recognised special partitions get no alert;
                            // their Alert stays null.
                            if (!storageDeviceInfo.Removable && !isSpecialPartition)
                            {
                                logicalDisk.Alert = GetAlert(logicalDisk);
                            }

                            storageDeviceInfo.LogicalDisks.Add(logicalDisk);
                        }

                        // Unallocated space is listed as its own RAW entry only from SizeUnit.GB
                        // bytes upward, and it never gets an alert.
                        if (disk.UnallocatedSpace >= SizeUnit.GB)
                        {
                            LogicalDiskInfo unallocatedSpace = new LogicalDiskInfo();
                            unallocatedSpace.DeviceID = storageDeviceInfo.DeviceID + ":::StorageDevices_UnallocatedSpace";
                            unallocatedSpace.Caption = "StorageDevices_UnallocatedSpace";
                            unallocatedSpace.Size = disk.UnallocatedSpace;
                            unallocatedSpace.FreeSpace = disk.UnallocatedSpace;
                            unallocatedSpace.FileSystem = "RAW";
                            storageDeviceInfo.LogicalDisks.Add(unallocatedSpace);
                        }
                        
                        storageDevices.Add(storageDeviceInfo);
                    }

                    // Runs on every disk iteration, over all devices added so far. It only ORs
                    // flags derived from each device's fields and then applies the same mask, so
                    // repeated runs leave each code unchanged.
                    GetReturnCode(storageDevices);
                }
            }
            catch (Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
            }

            // If no disk held the system directory, the first device in the sorted order is marked
            // Primary. An empty list stays empty.
            if (storageDevices.Count > 0)
            {
                if (!storageDevices.Any(x => x.Primary))
                {
                    storageDevices[0].Primary = true;
                }
            }

            return storageDevices;
        }

        /// <summary>
        /// Sets one ReturnCode bit for each empty caption, device ID, firmware, manufacturer, model
        /// or serial, and for FreeSpace or Size equal to "0". FreeSpace holds unallocated space, so
        /// a fully partitioned disk also gets UNABLE_TO_READ_FREE_SPACE.
        /// </summary>
        private void GetReturnCode(List<StorageDeviceInfo> storageDevices)
        {
            foreach (var storageDevice in storageDevices)
            {
                if (String.IsNullOrEmpty(storageDevice.Caption))
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_CAPTION;
                }
                if (string.IsNullOrEmpty(storageDevice.DeviceID))
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_DEVICE_ID;
                }
                if (String.IsNullOrEmpty(storageDevice.FirmwareRevision))
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_FIRMWARE_REVISION;
                }
                if (StringHelper.Equals(storageDevice.FreeSpace, "0"))
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_FREE_SPACE;
                }
                if (String.IsNullOrEmpty(storageDevice.Manufacturer))
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_MANUFACTURER;
                }
                if (String.IsNullOrEmpty(storageDevice.Model))
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_MODEL;
                }
                if (String.IsNullOrEmpty(storageDevice.SerialNumber))
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_SERIAL_NUMBER;
                }
                if (StringHelper.Equals(storageDevice.Size, "0"))
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_SIZE;
                }
                
                // Uses the base class validity, not this class's IsValid override, which always
                // returns false.
                if (!base.IsValid())
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.DISABLED_BY_ADMINISTRATOR;
                }

                // Keeps only the bits also set in UtilsEnum.LORRILIA_API_REVERSE_INVALID cast to
                // this enum; all other bits are cleared.
                storageDevice.ReturnCode &= (StorageDeviceInfo.StorageDeviceInfoReturnCode)UtilsEnum.LORRILIA_API_REVERSE_INVALID;
            }
        }

        /// <summary>
        /// Joins vendor and product ID with a space only when both are present. "Acme" and "X1"
        /// give "Acme X1", only "X1" gives "X1", and neither gives an empty string.
        /// </summary>
        private String GetCaption(Disk disk)
        {
            StringBuilder result = new StringBuilder();

            if (!String.IsNullOrEmpty(disk.Vendor))
            {
                result.Append(disk.Vendor);

                if (!String.IsNullOrEmpty(disk.ProductId))
                {
                    result.Append(" ");
                }
            }

            if (!String.IsNullOrEmpty(disk.ProductId))
            {
                result.Append(disk.ProductId);
            }

            return result.ToString();
        }

        /// <summary>
        /// USB storage devices first try the serial embedded in DevicePath. Otherwise the stored
        /// serial is decoded from hex pairs. If that decoded text is not only letters, digits and
        /// hyphens, the raw serial with each character pair swapped is used instead. Never returns
        /// null: with no serial the result is an empty string.
        /// </summary>
        private String GetSerialNumber(Disk disk)
        {
            string serialNumber = null;
            
            bool isUsbDevice = StringHelper.StartsWith(disk.DevicePath, "\\\\?\\usbstor");

            // not all usb devices have the serial number available at SetupReg_SerialNumberKey. This number can also be retrieved from their DevicePath
            if (isUsbDevice) 
            {
                Match m = Regex.Match(disk.DevicePath, @"&rev_[^&#]*#([^&#]*)");
                if (m.Success)
                {
                    serialNumber = m.Groups[1].Value.ToUpper();
                }
            }

            if (serialNumber == null)
            {
                if (string.IsNullOrEmpty(disk.SerialNumber))
                {
                    serialNumber = "";
                }
                else
                {
                    serialNumber = InvertAsciiSerialNumberChars(disk.SerialNumber).Trim();

                    if (!IsValidSerialNumber(serialNumber))
                    {
                        //In case that the format isn't corret, the serial number shoud be converted depending on the value of each word
                        serialNumber = InvertSerialNumberChars(disk.SerialNumber).Trim();
                    }
                }
            }
            
            return serialNumber;
        }

        private bool IsValidSerialNumber(string serialNumber)
        {
            // Needs at least one character, all ASCII letters, digits or hyphens, so an empty
            // decoded string fails.
            return Regex.IsMatch(serialNumber, "^[a-zA-Z0-9-]+$");
        }

        // This method inverts chars 0,1 ; 2,3 etc...
        // for instance: 123456 <-> 214365
        private string InvertSerialNumberChars(string serialNumber)
        {
            StringBuilder builder = new StringBuilder();

            char[] serialNumberArray = serialNumber.ToCharArray();
            // The loop stops at Length - 2, so an odd-length input drops its last character:
            // "12345" becomes "2143".
            for (int i = 0, end = serialNumberArray.Length - 2; i <= end; i += 2)
            {
                builder.Append(serialNumberArray[i + 1]);
                builder.Append(serialNumberArray[i]);
            }

            return builder.ToString();
        }

        // This method converts the serial number from hexadecimal char codes
        // to ASCII chars, swapping each pair of chars
        // for instance: 33313035 -> 1350
        private string InvertAsciiSerialNumberChars(string serialNumber)
        {
            StringBuilder builder = new StringBuilder();

            char[] serialNumberArray = serialNumber.ToCharArray();
            // Reads four hex digits at a time and emits the second byte before the first: "3331"
            // gives '1' then '3'. Digits left over when the length is not a multiple of four are
            // dropped.
            for (int i = 0, end = serialNumberArray.Length - 4; i <= end; i += 4)
            {
                for (int j = 1; j >= 0; j--)
                {
                    int charValue = 0;
                    for (int k = 0; k < 2; k++)
                    {
                        charValue *= 16;
                        // Only digits and lowercase a–f are recognised; any other character,
                        // uppercase hex included, adds 0 to its nibble.
                        switch (serialNumberArray[i + j * 2 + k])
                        {
                            case '0':
                                break;
                            case '1':
                                charValue += 1;
                                break;
                            case '2':
                                charValue += 2;
                                break;
                            case '3':
                                charValue += 3;
                                break;
                            case '4':
                                charValue += 4;
                                break;
                            case '5':
                                charValue += 5;
                                break;
                            case '6':
                                charValue += 6;
                                break;
                            case '7':
                                charValue += 7;
                                break;
                            case '8':
                                charValue += 8;
                                break;
                            case '9':
                                charValue += 9;
                                break;
                            case 'a':
                                charValue += 10;
                                break;
                            case 'b':
                                charValue += 11;
                                break;
                            case 'c':
                                charValue += 12;
                                break;
                            case 'd':
                                charValue += 13;
                                break;
                            case 'e':
                                charValue += 14;
                                break;
                            case 'f':
                                charValue += 15;
                                break;
                        }
                    }
                    // Bytes that decode to zero, such as "00" padding, are skipped rather than
                    // emitted as a NUL character.
                    if (charValue > 0)
                    {
                        char c = (char)charValue;
                        builder.Append(c);
                    }
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Caption priority: drive letter from the volume paths, then volume label, then the
        /// special-partition description, then the "StorageDevices_UnnamedPartition" placeholder.
        /// </summary>
        private string GetCaptionFromLogicalDisk(DiskPartitionInterface.Partition partition, String specialPartitionDescription)
        {
            String caption = "";

            if (partition.Volume != null) 
            {
                caption = GetVolumeMainPath(partition.Volume.Paths);
                if (string.IsNullOrEmpty(caption))
                {
                    caption = partition.Volume.Label;
                }
            }

            if (String.IsNullOrEmpty(caption))
            {
                caption = specialPartitionDescription;
            }

            if (String.IsNullOrEmpty(caption))
            {
                caption = "StorageDevices_UnnamedPartition";
            }

            return caption;
        }

        /// <summary>
        /// Returns null for RAW and unknown partition styles and for types with no special meaning.
        /// A non-null result makes GetInfo skip the alert for that partition.
        /// </summary>
        private String GetSpecialPartitionDescription(DiskPartitionInterface.Partition partition)
        {
            String specialPartitionDescription = null;

            switch (partition.PartitionStyle)
            {
                case PartitionStyle.MBR:
                    specialPartitionDescription = GetSpecialPartitionDescFromMBR(partition);
                    break;
                case PartitionStyle.GPT:
                    specialPartitionDescription = GetSpecialPartitionDescFromGPT(partition);
                    break;
                case PartitionStyle.RAW:
                default:
                    break;
            }

            return specialPartitionDescription;
        }

        private String GetSpecialPartitionDescFromGPT(DiskPartitionInterface.Partition partition)
        {
            switch (partition.GPTPartitionType)
            {
                case GPTPartitionType.EFISystem:
                    return "EFI_System_Partition";
                case GPTPartitionType.BiosBoot:
                    return "BIOS_Boot_Partition";
                case GPTPartitionType.IntelFastFlash:
                    return "Hibernation_Partition";
                case GPTPartitionType.MicrosoftReserved:
                    // If the partition is at least 200MB, we associate it with express cache
                    // If it's smaller than 200MB, we associate it with the Microsoft Reserved Partition
                    if (partition.PartitionLength >= EXPRESS_CACHE_PARTITION_MIN_SIZE)
                    {
                        return "ExpressCache_partition";
                    }
                    return "Microsoft_Reserved_Partition";
                case GPTPartitionType.LDMMetadata:
                    return "Logical_Disk_Manager_Metadata_Partition";
                case GPTPartitionType.LDMData:
                    return "Logical_Disk_Manager_Data_Partition";
                case GPTPartitionType.MicrosoftRecovery:
                    return "Windows_Recovery_Environment";
                case GPTPartitionType.IBMGeneralParallelFS:
                    return "IBM_General_Parallel_File_System_Partition";
                default:
                    return null;
            }
        }

        private String GetSpecialPartitionDescFromMBR(DiskPartitionInterface.Partition partition)
        {
            // DiskPartitionInterface's MBRPartitionType names no Evritra factory recovery, Rescue and Recovery or ExpressCache type
            switch (partition.MBRPartitionType)
            {
                case MBRPartitionType.HibernatePartition:
                    return "Hibernation_Partition";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Returns a path made of a letter, colon and backslash, with the backslash removed: "D:\"
        /// gives "D:". If several match, the last one wins. Folder mount paths are ignored, so with
        /// no letter path the result is an empty string.
        /// </summary>
        private String GetVolumeMainPath(List<String> paths)
        {
            string mainDriveLetter = "";

            if (paths != null && paths.Count > 0)
            {
                foreach (String path in paths)
                {
                    // The path should be composed by a drive letter, a colon and a backslash at the end
                    if (Regex.IsMatch(path, @"^[A-Z]:\\$", RegexOptions.IgnoreCase))
                    {
                        mainDriveLetter = path.Substring(0, path.Length - 1);
                    }
                }
            }

            return mainDriveLetter;
        }

        /// <summary>
        /// Alerts when the rounded free percentage is at most 15, skipping null disks, null volume
        /// names, the EVRITRA_RECOVERY label and RAW file systems. Severity uses the unrounded
        /// value: 9.5% free is Critical and 9.6% is NonCritical. 15.4% rounds to 15 and alerts,
        /// while 15.6% rounds to 16 and does not.
        /// </summary>
        public Alert GetAlert(LogicalDiskInfo logicalDisk)
        {
            Alert alert = null;
            if (logicalDisk != null
                && logicalDisk.VolumeName != null
                && !StringHelper.Equals(logicalDisk.VolumeName, EVRITRA_RECOVERY_PARTITION)
                && !StringHelper.Equals(logicalDisk.FileSystem, "RAW"))
            {
                double free = (100.0 * Convert.ToDouble(logicalDisk.FreeSpace)) / Convert.ToDouble(logicalDisk.Size);

                if (Convert.ToInt32(free) <= ALMOST_FULL)
                {
                    alert = new Alert();
                    // The Id combines DeviceID and caption, so the same partition yields the same
                    // Id on each scan; GetMainAlert relies on this to match known alerts.
                    alert.Id = "HDFreeSpace" + logicalDisk.DeviceID + ":::" + logicalDisk.Caption;
                    alert.Title = "AlertHDSpaceTitle";
                    alert.Description = free <= FULL ? ALERT_FULL_HD : ALERT_ALMOST_FULL_HD;
                    alert.Category = "HDFreeSpace";
                    alert.Module = "hardDriveScreen";
                    alert.Menu = "system";
                    alert.ImgToken = "hardDriveAlert";
                    alert.TargetPipe = logicalDisk.DeviceID + "," + logicalDisk.Caption;
                    alert.Ignored = false;
                    alert.Type = free <= FULL ? "Critical" : "NonCritical";
                    alert.Visible = true;
                }
            }

            return alert;
        }
    }
}
