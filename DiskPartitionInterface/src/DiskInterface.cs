using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;

namespace DiskPartitionInterface
{
    /// <summary>
    /// Reads the machine's disks, their partitions and volumes from the WMI storage classes
    /// MSFT_Disk, MSFT_Partition and MSFT_Volume (namespace root\Microsoft\Windows\Storage).
    /// </summary>
    public class DiskInterface
    {
        private const string STORAGE_SCOPE = @"root\Microsoft\Windows\Storage";

        // MSFT_Disk.BusType values
        private const int BUS_1394 = 4;
        private const int BUS_USB = 7;
        private const int BUS_SD = 12;
        private const int BUS_MMC = 13;

        // MSFT_Disk.PartitionStyle values
        private const int STYLE_MBR = 1;
        private const int STYLE_GPT = 2;

        // Well-known GPT partition type GUIDs (MSFT_Partition.GptType); any other GUID is EntryUnused.
        private static readonly Dictionary<Guid, GPTPartitionType> GptTypes = new Dictionary<Guid, GPTPartitionType>
        {
            { new Guid("ebd0a0a2-b9e5-4433-87c0-68b6b72699c7"), GPTPartitionType.BasicData },
            { new Guid("c12a7328-f81f-11d2-ba4b-00a0c93ec93b"), GPTPartitionType.EFISystem },
            { new Guid("e3c9e316-0b5c-4db8-817d-f92df00215ae"), GPTPartitionType.MicrosoftReserved },
            { new Guid("5808c8aa-7e8f-42e0-85d2-e1e90434cfb3"), GPTPartitionType.LDMMetadata },
            { new Guid("af9b60a0-1431-4f62-bc68-3311714a69ad"), GPTPartitionType.LDMData },
            { new Guid("de94bba4-06d1-4d40-a16a-bfd50179d6ac"), GPTPartitionType.MicrosoftRecovery },
            { new Guid("024dee41-33e7-11d3-9d69-0008c781f39f"), GPTPartitionType.MBRScheme },
            { new Guid("21686148-6449-6e6f-744e-656564454649"), GPTPartitionType.BiosBoot },
            { new Guid("d3bfe2de-3daf-11df-ba40-e3a556d89593"), GPTPartitionType.IntelFastFlash },
            { new Guid("37affc90-ef7d-4e96-91c3-2d7ae055b174"), GPTPartitionType.IBMGeneralParallelFS }
        };

        public List<Disk> GetDisks()
        {
            List<ManagementBaseObject> volumes = Query("SELECT Path, FileSystemLabel, FileSystem, Size, SizeRemaining FROM MSFT_Volume");
            List<Disk> disks = new List<Disk>();
            foreach (ManagementBaseObject wmiDisk in Query("SELECT Number, Path, BusType, Size, PartitionStyle, Manufacturer, Model, FirmwareVersion, SerialNumber FROM MSFT_Disk"))
            {
                int busType = Convert.ToInt32(wmiDisk["BusType"]);
                int style = Convert.ToInt32(wmiDisk["PartitionStyle"]);
                Disk disk = new Disk
                {
                    DevicePath = wmiDisk["Path"] as string,
                    DiskIndex = Convert.ToUInt32(wmiDisk["Number"]),
                    DeviceHotplug = busType == BUS_USB || busType == BUS_1394,
                    MediaRemovable = busType == BUS_SD || busType == BUS_MMC,
                    DiskSize = Convert.ToUInt64(wmiDisk["Size"]),
                    Vendor = wmiDisk["Manufacturer"] as string,
                    ProductId = wmiDisk["Model"] as string,
                    ProductRevision = wmiDisk["FirmwareVersion"] as string,
                    SerialNumber = AtaSerialNumber(wmiDisk["SerialNumber"] as string),
                    Partitions = new List<Partition>()
                };
                foreach (ManagementBaseObject wmiPartition in Query("SELECT PartitionNumber, Size, MbrType, GptType, IsActive, AccessPaths FROM MSFT_Partition WHERE DiskNumber = " + disk.DiskIndex))
                {
                    // A partition's access paths hold its mount points and the path of its volume (\\?\Volume{...}\).
                    string[] accessPaths = wmiPartition["AccessPaths"] as string[] ?? new string[0];
                    Guid gptType;
                    GPTPartitionType gptPartitionType;
                    Guid.TryParse(wmiPartition["GptType"] as string, out gptType);
                    GptTypes.TryGetValue(gptType, out gptPartitionType);
                    disk.Partitions.Add(new Partition
                    {
                        PartitionStyle = style == STYLE_MBR ? PartitionStyle.MBR : style == STYLE_GPT ? PartitionStyle.GPT : PartitionStyle.RAW,
                        MBRPartitionType = (MBRPartitionType)Convert.ToInt32(wmiPartition["MbrType"]),
                        GPTPartitionType = gptPartitionType,
                        PartitionLength = Convert.ToInt64(wmiPartition["Size"]),
                        PartitionNumber = Convert.ToUInt32(wmiPartition["PartitionNumber"]),
                        BootIndicator = Convert.ToBoolean(wmiPartition["IsActive"]),
                        Volume = volumes.Where(v => accessPaths.Contains(v["Path"] as string)).Select(v => new Volume
                        {
                            Paths = accessPaths.Where(p => !p.StartsWith(@"\\?\")).ToList(),
                            Label = v["FileSystemLabel"] as string,
                            FileSystem = v["FileSystem"] as string,
                            Capacity = Convert.ToUInt64(v["Size"]),
                            FreeSpace = Convert.ToUInt64(v["SizeRemaining"])
                        }).FirstOrDefault()
                    });
                }
                disk.UnallocatedSpace = (long)disk.DiskSize - disk.Partitions.Sum(p => p.PartitionLength);
                disks.Add(disk);
            }
            return disks;
        }

        // The callers decode the serial as the ATA identify data holds it: characters swapped two by two, hex-encoded
        // (an odd-length serial is padded with a space, which they trim).
        private static string AtaSerialNumber(string serialNumber)
        {
            if (serialNumber == null)
            {
                return null;
            }
            byte[] ascii = Encoding.ASCII.GetBytes(serialNumber.Length % 2 == 0 ? serialNumber : serialNumber + " ");
            StringBuilder ata = new StringBuilder();
            for (int i = 0; i < ascii.Length; i += 2)
            {
                ata.AppendFormat("{0:x2}{1:x2}", ascii[i + 1], ascii[i]);
            }
            return ata.ToString();
        }

        private static List<ManagementBaseObject> Query(string query)
        {
            return new ManagementObjectSearcher(STORAGE_SCOPE, query).Get().Cast<ManagementBaseObject>().ToList();
        }
    }
}
