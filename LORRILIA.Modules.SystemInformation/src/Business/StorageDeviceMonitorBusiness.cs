/*
 * Builds the list of physical storage devices and their partitions from an IStorageDeviceData
 * source, attaches low free-space alerts, and picks which alert to show. GetInfo sorts the disks
 * and turns each one into a StorageDeviceInfo with LogicalDiskInfo children. For each partition it
 * chooses a caption from the drive letter, the label or a special-partition description. It calls
 * GetAlert only for fixed, non-special partitions and records missing fields as return-code bits.
 * A serial number comes from a USB device path or from the driver string, decoded as hex-encoded
 * ASCII or with its character pairs swapped. GetMainAlert takes the finished list together with
 * the existing alerts, flags new ones and returns a single main alert; all instances share one
 * static lock object.
 */
using LORRILIA.Core;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.SystemInformation.DataInterface;
using LORRILIA.Modules.SystemInformation.Entity;
using LORRILIA.Modules.SystemInformation.Enumeration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using DiskPartitionInterface;

namespace LORRILIA.Modules.SystemInformation.Business
{
    class StorageDeviceMonitorBusiness : MonitorAlertBusiness<List<StorageDeviceInfo>>
    {
        /// <summary>
        /// Static, so every instance returns this same object from GetMyLock.
        /// </summary>
        private static Object storageLock = new Object();

        /// <summary>
        /// Critical threshold in percent free; GetAlert compares the unrounded percentage against
        /// it, so exactly 9.5 is Critical.
        /// </summary>
        private const double FULL = 9.5;//9.5% free, less than or equal
        /// <summary>
        /// Alert threshold in percent free; GetAlert compares it against the percentage rounded to
        /// an int, so 15.4 rounds to 15 and alerts while 15.6 rounds to 16 and does not.
        /// </summary>
        private const double ALMOST_FULL = 15;//15% free, less than or equal

        /// <summary>
        /// These two constants are stored as the alert Description and chosen by severity in
        /// GetAlert.
        /// </summary>
        private const string ALERT_FULL_HD = "AlertHDSpaceMsg2_Critical";
        private const string ALERT_ALMOST_FULL_HD = "AlertHDSpaceMsg2_NonCritical";

        /// <summary>
        /// A logical disk whose VolumeName equals this value never gets a free-space alert.
        /// </summary>
        private const string EVRITRA_RECOVERY_PARTITION = "EVRITRA_RECOVERY";

        /// <summary>
        /// Assigned once in the constructor from the factory; GetInfo reads all disk data through
        /// it.
        /// </summary>
        IStorageDeviceData storageDeviceData;

        public StorageDeviceMonitorBusiness(IDataFactory dataFactory)
            :base(dataFactory)
        {
            storageDeviceData = dataFactory.GetStorageDeviceData();
        }

        protected override object GetMyLock()
        {
            return storageLock;
        }

        /// <summary>
        /// Works in two passes over every logical disk: the first marks alerts not found in alerts
        /// as new, the second picks the main alert. Returns null when result is null or empty, or
        /// when alerts is null, because both passes need it.
        /// </summary>
        public override Alert GetMainAlert(List<Alert> alerts, List<StorageDeviceInfo> result)
        {
            Alert mainAlert = null;
            bool hasCrirical = false;

            if (result != null && result.Count > 0)
            {
                //If exists a new alert, mark it as new.
                foreach (StorageDeviceInfo storageDevice in result)
                {
                    foreach (LogicalDiskInfo logicalDisk in storageDevice.LogicalDisks)
                    {
                        if (logicalDisk.Alert != null && alerts != null)
                        {
                            // An alert counts as seen when any existing alert has the same Id;
                            // GetAlert builds that Id from the device ID and caption, so it stays
                            // the same across scans of the same partition.
                            if (!alerts.Any(a => StringHelper.Equals(a.Id, logicalDisk.Alert.Id)))
                            {
                                logicalDisk.Alert.IsNewAlert = true;
                            }
                        }
                    }
                }

                foreach (StorageDeviceInfo storageDevice in result)
                {
                    foreach (LogicalDiskInfo logicalDisk in storageDevice.LogicalDisks)
                    {
                        if (logicalDisk.Alert != null && alerts != null)
                        {
                            //Get the alert corresponding to the logical disk, if it's not returned previously.
                            if (!alerts.Any(a =>
                                    a.RemindMeType > -1 &&
                                    StringHelper.Equals(a.Id, logicalDisk.Alert.Id)))
                            {
                                // Matches the Type string that GetAlert sets for a free-space
                                // percentage of 9.5 or less.
                                if (logicalDisk.Alert.Type == "Critical")
                                {
                                    mainAlert = logicalDisk.Alert;
                                    hasCrirical = true;
                                    // This break leaves only the inner loop; hasCrirical then
                                    // stops the outer loop, so the first critical alert in list
                                    // order wins.
                                    break;
                                }
                                else if (mainAlert == null)
                                {
                                    // The first non-critical alert is kept, and a later
                                    // non-critical one does not replace it. A later critical one
                                    // still overrides it, because the critical branch assigns
                                    // without checking mainAlert.
                                    mainAlert = logicalDisk.Alert;
                                }
                            }
                        }
                    }

                    if (hasCrirical)
                        break;
                }
            }

            return mainAlert;
        }


        public override CustomFlagsEnum GetFlag()
        {
            return CustomFlagsEnum.System_ShowStorageDevices;
        }

        /// <summary>
        /// Precision 0 gives a whole number of GB, rounded by the "F0" format.
        /// </summary>
        public string ConvertToGBs(string size)
        {
            return ConvertToGBs(size, 0);
        }

        /// <summary>
        /// Parses size as a decimal, divides it by SizeUnit.GB and formats it with "F" plus the
        /// precision; a negative precision is clamped to 0. If parsing fails, the exception goes to
        /// ErrorHandler and the input string is returned unchanged. For example, a size that is 2.5
        /// times SizeUnit.GB with precision 1 gives "2.5".
        /// </summary>
        public string ConvertToGBs(string size, int precision)
        {
            if (precision < 0)
            {
                precision = 0;
            }

            string result = size;
            try
            {
                decimal aux = Convert.ToDecimal(size);
                aux /= SizeUnit.GB;
                result = aux.ToString("F" + precision.ToString());
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }

            return result;
        }

        /// <summary>
        /// This override reports false in every case; GetReturnCode calls base.IsValid, so its
        /// check does not go through this method.
        /// </summary>
        public override bool IsValid()
        {
            return false;
        }

        /// <summary>
        /// Returns whatever devices were built before any exception, then makes sure at least one
        /// device is marked Primary.
        /// </summary>
        protected override List<StorageDeviceInfo> GetInfo()
        {
            List<StorageDeviceInfo> storageDevices = new List<StorageDeviceInfo>();

            // Used to find the system partition: a partition caption such as "C:" is contained in
            // a system directory like "C:\Windows\system32".
            string systemDirectory = System.Environment.SystemDirectory;

            try
            {
                // Disks are sorted with non-hot-plug disks first (false sorts before true), then
                // by DiskIndex. That order decides which device the Primary fallback uses and
                // which alert GetMainAlert finds first. An exception anywhere ends the scan but
                // keeps the devices already added.
                List<Disk> disks = storageDeviceData.GetDisks();

                // Put Non Hot-plug devices at first, order by disk index
                disks = disks
                    .OrderBy(d => d.DeviceHotplug)
                    .ThenBy(d => d.DiskIndex)
                    .ToList();

                // Get Storage Devices
                foreach (Disk disk in disks)
                {
                    // Skip disks that report no size
                    if (disk.DiskSize > 0)
                    {
                        // Populate storage device
                        string caption = GetCaption(disk);
                        string serialNumber = GetSerialNumber(disk);

                        // DeviceID is the caption plus a space and the serial, or the caption
                        // alone when the serial is empty. The device-level FreeSpace holds the
                        // disk's unallocated space, not the free space inside volumes.
                        StorageDeviceInfo storageDevice = new StorageDeviceInfo
                        {
                            Caption = caption,
                            DeviceID = caption + (string.IsNullOrEmpty(serialNumber) ? "" : " " + serialNumber),
                            FreeSpace = disk.UnallocatedSpace.ToString(),
                            Removable = disk.DeviceHotplug || disk.MediaRemovable,
                            Manufacturer = disk.Vendor,
                            FirmwareRevision = disk.ProductRevision,
                            Model = disk.ProductId,
                            SerialNumber = serialNumber,
                            Size = ((long)disk.DiskSize).ToString(),
                            Primary = false,
                            LogicalDisks = new List<LogicalDiskInfo>()
                        };

                        // DEVICE PARTITIONS
                        foreach (var partition in disk.Partitions)
                        {
                            // Populate Logical Disk
                            LogicalDiskInfo logicalDisk = new LogicalDiskInfo();
                            logicalDisk.BootVolume = partition.BootIndicator;
                            // Gives each partition a distinct ID, e.g. "Vendor Model SN123:::2"
                            // for partition 2; GetAlert builds the alert Id and TargetPipe from
                            // it.
                            logicalDisk.DeviceID = storageDevice.DeviceID + ":::" + partition.PartitionNumber;
                            string specialPartitionDescription = GetSpecialPartitionDescription(partition);
                            // A non-null description from the partition-type tables makes the
                            // partition special, which also stops it from getting an alert below.
                            bool isSpecialPartition = !string.IsNullOrEmpty(specialPartitionDescription);

                            logicalDisk.Caption = GetCaptionFromLogicalDisk(partition, specialPartitionDescription);
                            // A partition with no volume or no file system is reported as RAW with
                            // its raw partition length; GetAlert skips RAW entries.
                            if (partition.Volume == null || string.IsNullOrEmpty(partition.Volume.FileSystem))
                            {
                                logicalDisk.FileSystem = "RAW";
                                logicalDisk.Size = partition.PartitionLength;
                                if (partition.Volume != null)
                                    logicalDisk.FreeSpace = (long)partition.Volume.FreeSpace;
                                else
                                    logicalDisk.FreeSpace = 0;
                                // Gives VolumeName a non-null value, since GetAlert checks for
                                // null on it.
                                logicalDisk.VolumeName = logicalDisk.Caption;
                            }
                            else
                            {
                                logicalDisk.FileSystem = partition.Volume.FileSystem;
                                logicalDisk.FreeSpace = (long)partition.Volume.FreeSpace;
                                logicalDisk.Size = (long)partition.Volume.Capacity;
                                logicalDisk.VolumeName = partition.Volume.Label;
                                // Only partitions that have a file system can mark the device as
                                // Primary.
                                if (systemDirectory.Contains(logicalDisk.Caption))
                                {
                                    storageDevice.Primary = true;
                                }
                            }

                            // Special partitions and removable devices get no free space alert
                            if (!storageDevice.Removable && !isSpecialPartition)
                            {
                                // Removable devices and special partitions keep a null Alert, and
                                // GetMainAlert skips null alerts.
                                logicalDisk.Alert = GetAlert(logicalDisk);
                            }

                            // Add logical disk to logical disk array
                            storageDevice.LogicalDisks.Add(logicalDisk);
                        }// END PARTITIONS

                        // Add unallocated space as a logical disk
                        if (disk.UnallocatedSpace >= SizeUnit.GB)
                        {
                            // Unallocated space of at least SizeUnit.GB appears as its own RAW
                            // pseudo-partition, entirely free and without an alert; smaller gaps
                            // are left out.
                            LogicalDiskInfo logicalDisk = new LogicalDiskInfo();
                            logicalDisk.DeviceID = storageDevice.DeviceID + ":::StorageDevices_UnallocatedSpace";
                            logicalDisk.Caption = "StorageDevices_UnallocatedSpace";
                            logicalDisk.Size = disk.UnallocatedSpace;
                            logicalDisk.FreeSpace = disk.UnallocatedSpace;
                            logicalDisk.FileSystem = "RAW";
                            storageDevice.LogicalDisks.Add(logicalDisk);
                        }

                        storageDevices.Add(storageDevice);
                    } // END VALIDATE SIZE OF DISK

                    // Runs inside the disk loop over the whole list, so earlier devices are
                    // checked again on each pass. The flags are only ORed in, so repeated calls
                    // set the same bits, and disks skipped for zero size still trigger a pass.
                    GetReturnCode(storageDevices);
                } // END DISKS


            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }

            // This is a work around given that fixed drives are not calculated correctly if there are no removable or USB disks.
            // In those cases the first fixed disk (with hot plug and removable properties set to false) is marked as primary, forcing
            // the monitor to show the correct alerts.
            if (storageDevices.Count > 0)
            {
                // Fallback: when no partition matched the system directory, the first device after
                // sorting becomes Primary.
                if (!storageDevices.Any(x => x.Primary))
                {
                    storageDevices[0].Primary = true;
                }
            }

            return storageDevices;
        }

        /// <summary>
        /// Sets one ReturnCode bit for each field that came back empty, or "0" for sizes. Bits are
        /// only added, never cleared, except the top bit, which the final mask removes.
        /// </summary>
        private void GetReturnCode(List<StorageDeviceInfo> storageDevices)
        {
            foreach (StorageDeviceInfo info in storageDevices)
            {
                if (string.IsNullOrEmpty(info.Caption))
                    info.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_CAPTION;
                if (string.IsNullOrEmpty(info.DeviceID))
                    info.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_DEVICE_ID;
                if (string.IsNullOrEmpty(info.FirmwareRevision))
                    info.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_FIRMWARE_REVISION;
                // FreeSpace holds the unallocated space, so a disk with no unallocated bytes gets
                // this bit.
                if (StringHelper.Equals(info.FreeSpace, "0"))
                    info.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_FREE_SPACE;
                if (string.IsNullOrEmpty(info.Manufacturer))
                    info.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_MANUFACTURER;
                if (string.IsNullOrEmpty(info.Model))
                    info.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_MODEL;
                if (string.IsNullOrEmpty(info.SerialNumber))
                    info.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_SERIAL_NUMBER;
                if (StringHelper.Equals(info.Size, "0"))
                    info.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.UNABLE_TO_READ_SIZE;
                // Calls the base implementation, not this class's override, which returns false in
                // every case.
                if (!base.IsValid())
                    info.ReturnCode |= StorageDeviceInfo.StorageDeviceInfoReturnCode.DISABLED_BY_ADMINISTRATOR;
                // Masking with int.MaxValue clears bit 31 (the sign bit of a 32-bit value) and
                // keeps every other bit.
                info.ReturnCode &= (StorageDeviceInfo.StorageDeviceInfoReturnCode)int.MaxValue;
            }
        }

        /// <summary>
        /// Joins vendor and product ID with a space only when both are present; if both are empty
        /// it returns "".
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

        /// <summary>
        /// Tries the USB device path first, then the driver-reported serial. Returns "" rather than
        /// null when neither gives a value.
        /// </summary>
        private string GetSerialNumber(Disk disk)
        {
            string serialNumber = null;

            // For USB drivers expects the serial number in the device path
            bool isUSBDevice = StringHelper.StartsWith(disk.DevicePath, "\\\\?\\usbstor");
            // The regex is case-sensitive and captures the text after a lowercase "&rev_...#"
            // segment up to the next '&' or '#'. For example, "...&rev_2.00#ab12cd#{...}" yields
            // "ab12cd", which is upper-cased to "AB12CD".
            if (isUSBDevice)
            {
                // Match string like this: DISK&VEN_NETAC&PROD_ONLYDISK_U_DISK&REV_2.00#07B90F1800100F2F6125#{53f56307-b6bf-11d0-94f2-00a0c91efb8b}
                Match uSBMatch = Regex.Match(disk.DevicePath, @"&rev_[^&#]*#([^&#]*)");
                if (uSBMatch.Success)
                {
                    serialNumber = uSBMatch.Groups[1].Value.ToUpper();
                }
            }

            // If we are not able to obtain the serial number and disk has a value different from null 
            // get the serial if from the driver
            if (serialNumber == null)
            {
                if (string.IsNullOrEmpty(disk.SerialNumber))
                {
                    serialNumber = "";
                }
                else
                {
                    // The hex-ASCII decoding is tried first; if its trimmed result is empty or has
                    // anything besides letters, digits and hyphens, the pair-swapped form is used
                    // instead. That fallback is not validated.
                    serialNumber = InvertAsciiSerialNumberChars(disk.SerialNumber).Trim();
                    if (!IsValidSerialNumber(serialNumber))
                    {
                        serialNumber = InvertSerialNumberChars(disk.SerialNumber).Trim();
                    }
                }
            }

            return serialNumber;
        }


        private bool IsValidSerialNumber(string serialNumber)
        {
            // The '+' quantifier makes an empty string invalid, which forces the fallback in
            // GetSerialNumber.
            return Regex.IsMatch(serialNumber, "^[a-zA-Z0-9-]+$");
        }

        /// <summary>
        /// Swaps each pair of adjacent characters, and a trailing odd character is dropped; e.g.
        /// "BADC1" becomes "ABCD".
        /// </summary>
        private string InvertSerialNumberChars(string serialNumber)
        {
            StringBuilder aux = new StringBuilder();
            char[] serialNumbercharArray = serialNumber.ToCharArray();

            // Stops at Length - 1 so that i + 1 stays inside the array.
            for (int i = 0; i < serialNumbercharArray.Length - 1; i += 2)
            {
                aux.Append(serialNumbercharArray[i + 1]);
                aux.Append(serialNumbercharArray[i]);
            }
            return aux.ToString();
        }

        /// <summary>
        /// Reads the input four hex digits at a time as two bytes and appends them in reverse
        /// order, turning each nonzero byte into a char. For example, "41424344" gives "BADC". Any
        /// 1 to 3 leftover digits at the end are ignored.
        /// </summary>
        private string InvertAsciiSerialNumberChars(string serialNumber)
        {
            StringBuilder aux = new StringBuilder();
            char[] serialNumberCharArray = serialNumber.ToCharArray();

            // Length - 3 keeps i + 3, the last index read in a group, inside the array.
            for (int i = 0; i < serialNumberCharArray.Length - 3; i += 4)
            {
                // j runs 1 then 0, so the second byte of each group (characters i+2 and i+3) is
                // appended before the first.
                for (int j = 1; j >= 0; j--)
                {
                    int number = 0;
                    for (int c = 0; c < 2; c++)
                    {
                        // Shifts the previous digit one hex place before the next one is added;
                        // two digits give a value from 0 to 255.
                        number = number * 16;
                        switch (serialNumberCharArray[i + j * 2 + c])
                        {
                            case '0':
                                number = number + 0;
                                break;
                            case '1':
                                number = number + 1;
                                break;
                            case '2':
                                number = number + 2;
                                break;
                            case '3':
                                number = number + 3;
                                break;
                            case '4':
                                number = number + 4;
                                break;
                            case '5':
                                number = number + 5;
                                break;
                            case '6':
                                number = number + 6;
                                break;
                            case '7':
                                number = number + 7;
                                break;
                            case '8':
                                number = number + 8;
                                break;
                            case '9':
                                number = number + 9;
                                break;
                            // Only lowercase 'a' to 'f' are recognized; uppercase letters and
                            // other characters fall to default.
                            case 'a':
                                number = number + 10;
                                break;
                            case 'b':
                                number = number + 11;
                                break;
                            case 'c':
                                number = number + 12;
                                break;
                            case 'd':
                                number = number + 13;
                                break;
                            case 'e':
                                number = number + 14;
                                break;
                            case 'f':
                                number = number + 15;
                                break;
                            // An unrecognized character adds 0 but still took its place in the
                            // shift, so it counts as a zero digit.
                            default:
                                break;
                        }
                    }

                    // Zero bytes are skipped, so "0000" padding adds nothing to the result.
                    if (number > 0)
                    {
                        char currentChar = (char)number;
                        aux.Append(currentChar);
                    }
                }
            }
            return aux.ToString();
        }

        /// <summary>
        /// Caption priority: drive letter, then volume label, then special-partition description,
        /// then the placeholder key, so the result is never empty.
        /// </summary>
        private string GetCaptionFromLogicalDisk(Partition partition, string specialPartitionDescription)
        {
            string caption = "";

            if (partition.Volume != null)
            {
                // Search for the main path of the disk, e.g: C: or D:
                caption = GetVolumeMainPath(partition.Volume.Paths);

                if (string.IsNullOrEmpty(caption))
                {
                    caption = partition.Volume.Label;
                }
            }

            if (string.IsNullOrEmpty(caption))
            {
                caption = specialPartitionDescription;
            }

            if (string.IsNullOrEmpty(caption))
            {
                caption = "StorageDevices_UnnamedPartition";
            }

            return caption;
        }

        /// <summary>
        /// Partition styles other than MBR and GPT get null and are treated as regular partitions.
        /// </summary>
        private string GetSpecialPartitionDescription(Partition partition)
        {
            string description = null;

            switch (partition.PartitionStyle)
            {
                case PartitionStyle.MBR:
                    description = GetSpecialPartitionDescFromMBR(partition);
                    break;
                case PartitionStyle.GPT:
                    description = GetSpecialPartitionDescFromGPT(partition);
                    break;
            }

            return description;
        }

        private string GetSpecialPartitionDescFromGPT(Partition partition)
        {
            switch (partition.GPTPartitionType)
            {
                case GPTPartitionType.EFISystem:
                    return "EFI_System_Partition";
                case GPTPartitionType.BiosBoot:
                    return "BIOS_Boot_Partition";
                case GPTPartitionType.IntelFastFlash:
                    return "Hibernation_Partition";
                // A Microsoft reserved partition of 200 MiB (209,715,200 bytes) or more is
                // labelled ExpressCache_partition; a smaller one is Microsoft_Reserved_Partition.
                case GPTPartitionType.MicrosoftReserved:
                    // Could be ExpressCache_partition on Intel Smart Response Technology
                    if (partition.PartitionLength >= 200 * 1024 * 1024)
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
                    // Handle it as a regular partition
                    return null;
            }
        }

        private string GetSpecialPartitionDescFromMBR(Partition partition)
        {
            // Only the hibernation type counts as special on MBR disks.
            switch (partition.MBRPartitionType)
            {
                case MBRPartitionType.HibernatePartition:
                    return "Hibernation_Partition";
                default:
                    // Handle it as a regular partition
                    return null;
            }
        }
        /// <summary>
        /// Returns the drive letter with its colon, e.g. "D:\" gives "D:". Folder mount points such
        /// as "C:\Data\" do not match; if several paths match, the last one wins, and with none the
        /// result is "".
        /// </summary>
        private string GetVolumeMainPath(List<string> paths)
        {
            string result = "";

            if (paths != null && paths.Count > 0)
            {
                foreach (string path in paths)
                {
                    // If the disk has letter and ":\" we get the letter as main path
                    if (Regex.IsMatch(path, @"^[A-Z]:\\$", RegexOptions.IgnoreCase))
                    {
                        // We remove the "\" from the path
                        result = path.Substring(0, path.Length - 1);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null unless the disk has a non-null VolumeName that is neither the recovery
        /// label nor a RAW file system, and its free percentage rounds to 15 or less. A Size of
        /// zero gives an infinite or NaN percentage; Convert.ToInt32 then throws OverflowException,
        /// which reaches GetInfo's catch.
        /// </summary>
        public Core.Alerts.Alert GetAlert(LogicalDiskInfo logicalDisk)
        {
            Core.Alerts.Alert alert = null; //No Alert

            if (logicalDisk != null &&
                logicalDisk.VolumeName != null &&
                !StringHelper.Equals(logicalDisk.VolumeName, EVRITRA_RECOVERY_PARTITION) &&
                !StringHelper.Equals(logicalDisk.FileSystem, "RAW")) // Do not alert on RAW partitions
            {
                double percent = 100.0 * Convert.ToDouble(logicalDisk.FreeSpace) / Convert.ToDouble(logicalDisk.Size);
                // Convert.ToInt32 rounds half to even: 14.5 becomes 14 and alerts, while 15.5
                // becomes 16 and does not.
                if (Convert.ToInt32(percent) <= ALMOST_FULL) // We need to convert to int, because this code is working when pct == 9.5. Was generating an issue.
                {
                    alert = new Core.Alerts.Alert();
                    // The Id combines DeviceID and Caption; GetMainAlert matches existing alerts
                    // against it.
                    alert.Id = "HDFreeSpace" + logicalDisk.DeviceID + ":::" + logicalDisk.Caption;
                    alert.Title = "AlertHDSpaceTitle";
                    alert.Category = "HDFreeSpace";
                    alert.Module = "hardDriveScreen";
                    alert.Menu = "system";
                    alert.ImgToken = "hardDriveAlert";
                    // Joins the device ID and caption with a comma.
                    alert.TargetPipe = logicalDisk.DeviceID + "," + logicalDisk.Caption;
                    alert.Ignored = false;
                    alert.Visible = true;
                    // Uses the unrounded value: 9.5 is Critical, while 9.6 is NonCritical even
                    // though it rounds to 10.
                    if (percent <= FULL)
                    {
                        alert.Description = ALERT_FULL_HD;
                        alert.Type = "Critical";
                    }
                    else
                    {
                        alert.Description = ALERT_ALMOST_FULL_HD;
                        alert.Type = "NonCritical";
                    }
                }
            }

            return alert; //Return the Alert
        }
    }
}
