/*
 * Builds an inventory of physical disks and their partitions, derives a free-space alert for each
 * eligible volume, and picks one alert to surface. GetInfo drives the scan: it reads disks from
 * the storage data source, builds captions and serial numbers, describes each partition through
 * the caption and special-partition helpers, and attaches GetAlert results. It then flags fields
 * it could not read. GetMainAlert later takes that list and the alerts already known, marks unseen
 * alerts as new, and returns the first critical one, or else the first non-critical one. Alert ids
 * are built from device and partition identifiers, so matching them against earlier alerts depends
 * on those identifiers staying stable between scans.
 */
namespace LORRILIA.Modules.Checkup.Business
{
    using DataInterface;
    using Entity;
    using Entity.Attribute;
    using DiskPartitionInterface;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    using LORRILIA.Core;
    using LORRILIA.Core.Alerts;
    using LORRILIA.Core.Helper;
    using LORRILIA.Modules.Checkup.Aspect;

    /// <summary>
    /// Monitors storage devices, producing a list of StorageDeviceInfo that the base class's alert
    /// machinery consumes.
    /// </summary>
    [LogAspect]
    [CanExecute]
    internal class StorageDeviceMonitorBusiness : MonitorAlertBusiness<List<StorageDeviceInfo>>
    {
        /// <summary>
        /// Critical threshold in percent of free space, which evaluates to 9.5.
        /// </summary>
        private const double FULL = 95.0 / 10;
        /// <summary>
        /// Percent of free space at or below which any alert is raised; the critical or
        /// non-critical choice is then made against FULL.
        /// </summary>
        private const double ALMOST_FULL = 15;
        /// <summary>
        /// Resource keys used as alert descriptions, not display text.
        /// </summary>
        private const string ALERT_FULL_HD = "AlertHDSpaceMsg2_Critical";
        private const string ALERT_ALMOST_FULL_HD = "AlertHDSpaceMsg2_NonCritical";
        /// <summary>
        /// Volume label whose partitions never get a free-space alert.
        /// </summary>
        private const string EVRITRA_RECOVERY_PARTITION = "EVRITRA_RECOVERY";
        /// <summary>
        /// Static, so every instance of this monitor hands the same lock object to the base class.
        /// </summary>
        private static object storageLock = new object();
        private IStorageDeviceData storageDeviceData;

        public StorageDeviceMonitorBusiness(IDataFactory dataFactory)
            : base(dataFactory)
        {
            // The data source is fetched once here and reused by every GetInfo call.
            this.storageDeviceData = dataFactory.GetStorageDeviceData();
        }

        protected override Object GetMyLock()
        {
            return StorageDeviceMonitorBusiness.storageLock;
        }

        /// <summary>
        /// Runs two passes over all logical disks: the first marks alerts whose id is absent from
        /// the known alerts, and the second picks which one to return. A null alerts list leaves
        /// every IsNewAlert untouched and makes the result null.
        /// </summary>
        public override Alert GetMainAlert(List<Alert> alerts, List<StorageDeviceInfo> result)
        {
            Alert myAlert = null;
            Boolean criticalFound = false;
            if (result != null && result.Count > 0)
            {
                foreach (var disk in result)
                {
                    foreach (var logicalDisk in disk.LogicalDisks)
                    {
                        if (logicalDisk.Alert != null)
                        {
                            // An alert is new only when no known alert shares its id, whatever
                            // that known alert's RemindMeType is.
                            if (alerts != null && !alerts.Any(a => StringHelper.Equals(a.Id, logicalDisk.Alert.Id)))
                                logicalDisk.Alert.IsNewAlert = true;
                        }
                    }
                }
                foreach (var disk in result)
                {
                    foreach (var logicalDisk in disk.LogicalDisks)
                    {
                        if (logicalDisk.Alert != null)
                        {
                            // Known alerts with RemindMeType above -1 suppress a matching
                            // candidate; a known alert at -1 or below does not, so that alert can
                            // be chosen again.
                            if (alerts != null && !alerts.Any(a => a.RemindMeType > -1 && StringHelper.Equals(a.Id, logicalDisk.Alert.Id)))
                            {
                                // A critical alert wins at once and ends both loops. A
                                // non-critical one is kept only if nothing was chosen yet, so the
                                // first non-critical candidate stands unless a critical one
                                // appears later.
                                if (logicalDisk.Alert.Type == Core.Helper.AlertType.CRITICAL)
                                {
                                    myAlert = logicalDisk.Alert;
                                    criticalFound = true;
                                    break;
                                }
                                else if (myAlert == null)
                                {
                                    myAlert = logicalDisk.Alert;
                                }
                            }
                        }
                    }
                    // The inner break only leaves the partition loop; this one stops the disk loop
                    // too.
                    if (criticalFound)
                        break;
                }
            }
            return myAlert;
        }

        public override CustomFlags GetFlag()
        {
            return CustomFlags.System_ShowStorageDevices;
        }

        public string ConvertToGBs(string size)
        {
            return ConvertToGBs(size, 0);
        }

        /// <summary>
        /// Returns the input unchanged if it cannot be parsed as a decimal; the error goes to
        /// ErrorHandler and is not rethrown.
        /// </summary>
        public string ConvertToGBs(string size, int precision)
        {
            // Negative precision is clamped to zero so the format string never becomes "F-1";
            // precision 2 yields "F2".
            if (precision < 0)
            {
                precision = 0;
            }

            string result = size;

            try
            {
                decimal aux = Convert.ToDecimal(size);
                aux = aux / SizeUnit.GB;
                result = aux.ToString("F" + precision.ToString());
            }
            catch (Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
            }
            return result;
        }

        public override bool IsValid()
        {
            return false;
        }

        /// <summary>
        /// Exceptions anywhere in the scan are handled here, and the disks built so far are still
        /// returned.
        /// </summary>
        protected override List<StorageDeviceInfo> GetInfo()
        {
            List<StorageDeviceInfo> result = new List<StorageDeviceInfo>();
            // Used below to mark the disk holding the system directory as primary.
            string windows = Environment.SystemDirectory;
            try
            {
                List<Disk> disks = this.storageDeviceData.GetDisks();
                // Sorting on the hotplug flag puts fixed disks (false) before hot-pluggable ones
                // (true), and each group is ordered by disk index. The fallback at the end
                // therefore picks the first fixed disk.
                disks = disks.OrderBy(d => d.DeviceHotplug).ThenBy(d => d.DiskIndex).ToList();
                foreach (Disk disk in disks)
                {
                    // Disks that report no size are left out of the result.
                    if (disk.DiskSize > 0)
                    {
                        String caption = GetCaption(disk);
                        String serial = GetSerialNumber(disk);

                        // DeviceID is the caption plus the serial number when one exists, e.g.
                        // "ACME X1 ABC123". Partition ids and alert ids are built on top of it.
                        StorageDeviceInfo storage = new StorageDeviceInfo
                        {
                            Caption = caption,
                            DeviceID = caption + (string.IsNullOrEmpty(serial) ? "" : " " + serial),
                            FreeSpace = disk.UnallocatedSpace.ToString(),
                            Removable = disk.DeviceHotplug || disk.MediaRemovable,
                            Manufacturer = disk.Vendor,
                            FirmwareRevision = disk.ProductRevision,
                            Model = disk.ProductId,
                            SerialNumber = serial,
                            Size = disk.DiskSize.ToString(),
                            Primary = false,
                            LogicalDisks = new List<LogicalDiskInfo>()
                        };
                        foreach (Partition partition in disk.Partitions)
                        {
                            LogicalDiskInfo logicalDisk = new LogicalDiskInfo();
                            logicalDisk.BootVolume = partition.BootIndicator;
                            // The partition number keeps ids unique within one disk, e.g. "ACME X1
                            // ABC123:::2".
                            logicalDisk.DeviceID = storage.DeviceID + ":::" + partition.PartitionNumber;
                            string specialPartitionDescription = GetSpecialPartitionDescription(partition);
                            // A non-empty description from the partition-type lookup marks a
                            // system partition, which is shown but never alerted.
                            bool isSpecialPartition = !string.IsNullOrEmpty(specialPartitionDescription);
                            logicalDisk.Caption = GetCaptionFromLogicalDisk(partition, specialPartitionDescription);

                            // A partition without a volume or file system is reported as RAW. Its
                            // size comes from the partition length, because there is no volume
                            // capacity to use.
                            if (partition.Volume == null || string.IsNullOrEmpty(partition.Volume.FileSystem))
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
                                logicalDisk.FileSystem = partition.Volume.FileSystem;
                                logicalDisk.FreeSpace = (long)partition.Volume.FreeSpace;
                                logicalDisk.Size = (long)partition.Volume.Capacity;
                                logicalDisk.VolumeName = partition.Volume.Label;

                                // A drive-letter caption such as "C:" matches when the system
                                // directory starts with that drive, e.g. "C:\Windows\system32".
                                if (windows.Contains(logicalDisk.Caption))
                                {
                                    storage.Primary = true;
                                }
                            }

                            // Removable disks and special partitions never carry a free-space
                            // alert. RAW partitions reach GetAlert but are rejected there.
                            if (!storage.Removable && !isSpecialPartition)
                            {
                                logicalDisk.Alert = GetAlert(logicalDisk);
                            }
                            storage.LogicalDisks.Add(logicalDisk);
                        }
                        // Unallocated space is listed as an extra RAW pseudo-partition with no
                        // alert, so it is visible in the list.
                        if (disk.UnallocatedSpace >= SizeUnit.GB) // We only flag free space bigger than 1GB
                        {
                            LogicalDiskInfo freeSpace = new LogicalDiskInfo
                            {
                                DeviceID = storage.DeviceID + ":::StorageDevices_UnallocatedSpace",
                                Caption = "StorageDevices_UnallocatedSpace",
                                Size = disk.UnallocatedSpace,
                                FreeSpace = disk.UnallocatedSpace,
                                FileSystem = "RAW"
                            };
                            storage.LogicalDisks.Add(freeSpace);
                        }

                        result.Add(storage);
                    }
                    // Recomputes flags for every device collected so far. The flags are only OR-ed
                    // and then masked, so running again over an earlier device gives the same
                    // bits.
                    GetReturnCode(result);
                } // foreach
            } // try
            catch (Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
            } // catch

            // If no partition matched the system directory, the first disk in sorted order is
            // treated as primary.
            if (result.Count > 0 && !result.Any(x => x.Primary))
            {
                result[0].Primary = true;
            }

            return result;
        }

        /// <summary>
        /// Each unreadable field sets its own bit in ReturnCode. The final AND with the API mask
        /// limits which bits remain.
        /// </summary>
        private void GetReturnCode(List<StorageDeviceInfo> storageDevices)
        {
            foreach (StorageDeviceInfo storageDevice in storageDevices)
            {
                if (string.IsNullOrEmpty(storageDevice.Caption))
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_CAPTION;
                }

                if (string.IsNullOrEmpty(storageDevice.DeviceID))
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_DEVICE_ID;
                }

                if (string.IsNullOrEmpty(storageDevice.FirmwareRevision))
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_FIRMWARE_REVISION;
                }

                // FreeSpace holds the disk's unallocated byte count as a string, so a disk with no
                // unallocated space is flagged here as well.
                if (StringHelper.Equals(storageDevice.FreeSpace, "0"))
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_FREE_SPACE;
                }

                if (string.IsNullOrEmpty(storageDevice.Manufacturer))
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_MANUFACTURER;
                }

                if (string.IsNullOrEmpty(storageDevice.Model))
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_MODEL;
                }

                if (string.IsNullOrEmpty(storageDevice.SerialNumber))
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_SERIAL_NUMBER;
                }

                if (StringHelper.Equals(storageDevice.Size, "0"))
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_SIZE;
                }

                // Refers to the base class's IsValid, not this class's override.
                if (!base.IsValid())
                {
                    storageDevice.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.DISABLED_BY_ADMINISTRATOR;
                }
                storageDevice.ReturnCode &= (StorageDeviceInfo.StorageDeviceInfoReturnCode)UtilsEnum.LORRILIA_API_REVERSE_INVALID;
            }
        }

        /// <summary>
        /// Joins vendor and product id with a single space only when both are present. Vendor
        /// "ACME" with product "X1" gives "ACME X1"; a missing vendor gives "X1"; missing both
        /// gives "", which GetReturnCode flags.
        /// </summary>
        private string GetCaption(Disk disk)
        {
            StringBuilder caption = new StringBuilder();
            if (!string.IsNullOrEmpty(disk.Vendor))
            {
                caption.Append(disk.Vendor);
                if (!string.IsNullOrEmpty(disk.ProductId))
                {
                    caption.Append(" ");
                }
            }
            if (!string.IsNullOrEmpty(disk.ProductId))
            {
                caption.Append(disk.ProductId);
            }

            return caption.ToString();
        }

        private string GetSerialNumber(Disk disk)
        {
            string serialNumber = null;

            // USB storage paths carry their own serial number, which is taken in preference to the
            // reported one.
            bool isUsbDisk = StringHelper.StartsWith(disk.DevicePath, @"\\?\usbstor");

            // Usb device have a different serial number put inside the device path
            // Format: \\?\usbstor#disk&ven_hitachi&prod_hts54161#080208fp6010wbgbj70f#...#..&...#0
            if (isUsbDisk)
            {
                // Captures the device path segment that follows the "&rev_…#" segment, up to the
                // next '&' or '#'; it is upper-cased below.
                Match m = Regex.Match(disk.DevicePath, "&rev_[^&#]*#([^&#]*)");
                if (m.Success)
                {
                    serialNumber = m.Groups[1].Value.ToUpper();
                }
            }

            // Used when the disk is not USB or the path pattern did not match.
            if (serialNumber == null)
            {
                if (string.IsNullOrEmpty(disk.SerialNumber))
                {
                    // An empty serial keeps DeviceID equal to the caption and sets the
                    // serial-number flag.
                    serialNumber = "";
                }
                else
                {
                    // ATA identify ASCII characters are swapped two-by-two and may contain some
                    // padding characters (0x20)
                    serialNumber = InvertAsciiSerialNumberChars(disk.SerialNumber).Trim();
                    // The hex-decoded form is kept only if it is made entirely of letters, digits
                    // and hyphens. Otherwise the raw string is pair-swapped instead.
                    if (!IsValidSerialNumber(serialNumber))   // Checks if it's different from ATA (probably SCSI) format
                    {
                        // ATA identify ASCII characters are swapped two-by-two and may contain some
                        // padding characters (0x20)
                        serialNumber = InvertSerialNumberChars(disk.SerialNumber).Trim();
                    }
                }
            }

            return serialNumber;
        }

        private Boolean IsValidSerialNumber(string serialNumber)
        {
            // Requires at least one character, so an empty decoded serial always falls through to
            // the pair-swap path.
            return Regex.IsMatch(serialNumber, "^[a-zA-Z0-9-]+$");
        }

        /// <summary>
        /// Swaps each pair of characters: "BADC" becomes "ABCD". With an odd length, the last
        /// character is dropped because the loop stops before an incomplete pair.
        /// </summary>
        private string InvertSerialNumberChars(string serialNumber)
        {
            StringBuilder result = new StringBuilder();

            char[] serialChars = serialNumber.ToCharArray();
            for (int i = 0; i < serialChars.Length - 1; i = i + 2)
            {
                result.Append(serialChars[i + 1]);
                result.Append(serialChars[i]);
            }

            return result.ToString();
        }

        /// <summary>
        /// Reads the string as hex digits, four at a time, that form two bytes, and emits the
        /// second byte before the first. For example, "3132" yields "21". A trailing group shorter
        /// than four digits is ignored.
        /// </summary>
        private string InvertAsciiSerialNumberChars(string serialNumber)
        {
            StringBuilder result = new StringBuilder();

            char[] serialChars = serialNumber.ToCharArray();
            for (int i = 0; i < serialChars.Length - 3; i = i + 4)
            {
                // j = 1 reads digits i+2 and i+3 first, and j = 0 reads digits i and i+1; this
                // reverses the byte order inside each group.
                for (int j = 1; j >= 0; j--)
                {
                    int hexNumber = 0;
                    for (int k = 0; k < 2; k++)
                    {
                        hexNumber = hexNumber * 16;
                        // Only '0'–'9' and lowercase 'a'–'f' add a value; any other character
                        // counts as zero for that digit.
                        switch (serialChars[i + (j * 2) + k])
                        {
                            case '0':
                                { break; }
                            case '1':
                                { hexNumber = hexNumber + 1; break; }
                            case '2':
                                { hexNumber = hexNumber + 2; break; }
                            case '3':
                                { hexNumber = hexNumber + 3; break; }
                            case '4':
                                { hexNumber = hexNumber + 4; break; }
                            case '5':
                                { hexNumber = hexNumber + 5; break; }
                            case '6':
                                { hexNumber = hexNumber + 6; break; }
                            case '7':
                                { hexNumber = hexNumber + 7; break; }
                            case '8':
                                { hexNumber = hexNumber + 8; break; }
                            case '9':
                                { hexNumber = hexNumber + 9; break; }
                            case 'a':
                                { hexNumber = hexNumber + 10; break; }
                            case 'b':
                                { hexNumber = hexNumber + 11; break; }
                            case 'c':
                                { hexNumber = hexNumber + 12; break; }
                            case 'd':
                                { hexNumber = hexNumber + 13; break; }
                            case 'e':
                                { hexNumber = hexNumber + 14; break; }
                            case 'f':
                                { hexNumber = hexNumber + 15; break; }
                        }
                    }
                    // Zero bytes are dropped instead of being appended as NUL characters.
                    if (hexNumber > 0)
                    {
                        char c = (char)hexNumber;
                        result.Append(c);
                    }
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Picks the first non-empty value from drive letter, volume label, special-partition
        /// description, and finally a resource key. A partition without a volume can only get the
        /// last two.
        /// </summary>
        private string GetCaptionFromLogicalDisk(Partition partition, string specialPartitionDescription)
        {
            string caption = "";

            if (partition.Volume != null)
            {
                caption = GetVolumeMainPath(partition.Volume.Paths);
                if (String.IsNullOrEmpty(caption))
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

        private string GetSpecialPartitionDescription(Partition partition)
        {
            string description = null;
            // Partition styles other than MBR and GPT get no description, so they are never
            // treated as special.
            switch (partition.PartitionStyle)
            {
                case PartitionStyle.MBR:
                    {
                        description = GetSpecialPartitionDescFromMBR(partition);
                        break;
                    }
                case PartitionStyle.GPT:
                    {
                        description = GetSpecialPartitionDescFromGPT(partition);
                        break;
                    }
            }

            return description;
        }

        private string GetSpecialPartitionDescFromGPT(Partition partition)
        {
            switch (partition.GPTPartitionType)
            {
                case GPTPartitionType.EFISystem:
                    {
                        return "EFI_System_Partition";
                    }
                case GPTPartitionType.BiosBoot:
                    {
                        return "BIOS_Boot_Partition";
                    }
                case GPTPartitionType.IntelFastFlash:
                    {
                        return "Hibernation_Partition";
                    }
                case GPTPartitionType.MicrosoftReserved:
                    {
                        // 200 × 1024 × 1024 is 209,715,200 bytes, which fits in an int. A reserved
                        // partition of at least that length is labelled as an ExpressCache
                        // partition.
                        if (partition.PartitionLength >= 200 * 1024 * 1024) // Usualy 256 MB
                        {
                            return "ExpressCache_partition";
                        }
                        else
                        {
                            return "Microsoft_Reserved_Partition";
                        }
                    }
                case GPTPartitionType.LDMMetadata:
                    {
                        return "Logical_Disk_Manager_Metadata_Partition";
                    }
                case GPTPartitionType.LDMData:
                    {
                        return "Logical_Disk_Manager_Data_Partition";
                    }
                case GPTPartitionType.MicrosoftRecovery:
                    {
                        return "Windows_Recovery_Environment";
                    }
                case GPTPartitionType.IBMGeneralParallelFS:
                    {
                        return "IBM_General_Parallel_File_System_Partition";
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        private string GetSpecialPartitionDescFromMBR(Partition partition)
        {
            // DiskPartitionInterface's MBRPartitionType names no Evritra factory recovery, Rescue and Recovery or ExpressCache type
            switch (partition.MBRPartitionType)
            {
                case MBRPartitionType.HibernatePartition:
                    {
                        return "Hibernation_Partition";
                    }
                default:
                    {
                        return null;
                    }
            }
        }

        /// <summary>
        /// Only root drive paths such as "D:\" qualify, returned without the backslash as "D:".
        /// Folder mount points are ignored. If several drive letters match, the last one in the
        /// list wins.
        /// </summary>
        private string GetVolumeMainPath(List<string> paths)
        {
            string result = "";

            if (paths != null && paths.Count > 0)
            {
                foreach (string path in paths)
                {
                    if (Regex.IsMatch(path, @"^[A-Z]:\\$", RegexOptions.IgnoreCase))
                    {
                        result = path.Substring(0, path.Length - 1);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Public so callers can evaluate one logical disk directly. It returns null for null
        /// input, a null volume name, the excluded recovery label, RAW file systems, or enough free
        /// space.
        /// </summary>
        public Alert GetAlert(LogicalDiskInfo logicalDisk)
        {
            Alert alert = null;

            if (logicalDisk != null && logicalDisk.VolumeName != null
                && !StringHelper.Equals(logicalDisk.VolumeName, EVRITRA_RECOVERY_PARTITION)
                && !StringHelper.Equals(logicalDisk.FileSystem, "RAW"))
            {
                // Example: 10 GB free of 100 GB gives 10.0. Rounded to 10, that is at or below 15,
                // so an alert is created, and since 10.0 is above 9.5 it is non-critical. With 9
                // GB free the result is critical.
                double freeSpacePercent = 100 * Convert.ToDouble(logicalDisk.FreeSpace) / Convert.ToDouble(logicalDisk.Size);
                // Only this check rounds, using Convert.ToInt32 with round-half-to-even: 15.4
                // rounds to 15 and alerts, while 15.5 rounds to 16 and does not.
                if (Convert.ToInt32(freeSpacePercent) <= ALMOST_FULL)
                {

                    alert = new Alert();
                    // The id joins the partition DeviceID and caption. GetMainAlert compares it
                    // with earlier alerts, so a changed caption or serial produces a new alert.
                    alert.Id = "HDFreeSpace" + logicalDisk.DeviceID + ":::" + logicalDisk.Caption;
                    alert.Title = "AlertHDSpaceTitle";
                    alert.Category = "HDFreeSpace";
                    alert.Module = "hardDriveScreen";
                    alert.Menu = "system";
                    alert.ImgToken = "hardDriveAlert";
                    alert.TargetPipe = logicalDisk.DeviceID + "," + logicalDisk.Caption;
                    alert.Ignored = false;
                    alert.Visible = true;

                    // Uses the unrounded percentage, so 9.6 is non-critical even though it would
                    // round to 10.
                    if (freeSpacePercent <= FULL)
                    {
                        alert.Description = ALERT_FULL_HD;
                        alert.Type = Core.Helper.AlertType.CRITICAL;
                    }
                    else
                    {
                        alert.Description = ALERT_ALMOST_FULL_HD;
                        alert.Type = Core.Helper.AlertType.NON_CRITICAL;
                    }
                }
            }

            return alert;
        }
    }
}
