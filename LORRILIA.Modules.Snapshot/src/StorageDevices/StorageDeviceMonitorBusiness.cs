using LORRILIA.Core;
using LORRILIA.Core.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DiskPartitionInterface;

namespace LORRILIA.Modules.Snapshot.StorageDevices
{
    // From LORRILIA.Modules.SystemInformation/src/Business/StorageDeviceMonitorBusiness.cs: its reading of the disks
    // (GetInfo and the methods it calls), without the monitor base class, the free-space alerts and the return codes.
    class StorageDeviceMonitorBusiness
    {
        public List<StorageDeviceInfo> GetInfo()
        {
            List<StorageDeviceInfo> storageDevices = new List<StorageDeviceInfo>();

            string systemDirectory = System.Environment.SystemDirectory;

            try
            {
                List<Disk> disks = new DiskInterface().GetDisks();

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
                            logicalDisk.DeviceID = storageDevice.DeviceID + ":::" + partition.PartitionNumber;
                            string specialPartitionDescription = GetSpecialPartitionDescription(partition);
                            bool isSpecialPartition = !string.IsNullOrEmpty(specialPartitionDescription);

                            logicalDisk.Caption = GetCaptionFromLogicalDisk(partition, specialPartitionDescription);
                            if (partition.Volume == null || string.IsNullOrEmpty(partition.Volume.FileSystem))
                            {
                                logicalDisk.FileSystem = "RAW";
                                logicalDisk.Size = partition.PartitionLength;
                                if (partition.Volume != null)
                                    logicalDisk.FreeSpace = (long)partition.Volume.FreeSpace;
                                else
                                    logicalDisk.FreeSpace = 0;
                                logicalDisk.VolumeName = logicalDisk.Caption;
                            }
                            else
                            {
                                logicalDisk.FileSystem = partition.Volume.FileSystem;
                                logicalDisk.FreeSpace = (long)partition.Volume.FreeSpace;
                                logicalDisk.Size = (long)partition.Volume.Capacity;
                                logicalDisk.VolumeName = partition.Volume.Label;
                                if (systemDirectory.Contains(logicalDisk.Caption))
                                {
                                    storageDevice.Primary = true;
                                }
                            }

                            // Add logical disk to logical disk array
                            storageDevice.LogicalDisks.Add(logicalDisk);
                        }// END PARTITIONS

                        // Add unallocated space as a logical disk
                        if (disk.UnallocatedSpace >= SizeUnit.GB)
                        {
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
                if (!storageDevices.Any(x => x.Primary))
                {
                    storageDevices[0].Primary = true;
                }
            }

            return storageDevices;
        }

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

            // For USB drivers expects the serial number in the device path
            bool isUSBDevice = StringHelper.StartsWith(disk.DevicePath, "\\\\?\\usbstor");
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
            return Regex.IsMatch(serialNumber, "^[a-zA-Z0-9-]+$");
        }

        private string InvertSerialNumberChars(string serialNumber)
        {
            StringBuilder aux = new StringBuilder();
            char[] serialNumbercharArray = serialNumber.ToCharArray();

            for (int i = 0; i < serialNumbercharArray.Length - 1; i += 2)
            {
                aux.Append(serialNumbercharArray[i + 1]);
                aux.Append(serialNumbercharArray[i]);
            }
            return aux.ToString();
        }

        private string InvertAsciiSerialNumberChars(string serialNumber)
        {
            StringBuilder aux = new StringBuilder();
            char[] serialNumberCharArray = serialNumber.ToCharArray();

            for (int i = 0; i < serialNumberCharArray.Length - 3; i += 4)
            {
                for (int j = 1; j >= 0; j--)
                {
                    int number = 0;
                    for (int c = 0; c < 2; c++)
                    {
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
                            default:
                                break;
                        }
                    }

                    if (number > 0)
                    {
                        char currentChar = (char)number;
                        aux.Append(currentChar);
                    }
                }
            }
            return aux.ToString();
        }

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
            // DiskPartitionInterface's MBRPartitionType names no Evritra factory recovery, Rescue and Recovery or ExpressCache type
            switch (partition.MBRPartitionType)
            {
                case MBRPartitionType.HibernatePartition:
                    return "Hibernation_Partition";
                default:
                    // Handle it as a regular partition
                    return null;
            }
        }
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
    }
}
