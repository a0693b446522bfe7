using System.Collections.Generic;

namespace DiskPartitionInterface
{
    public class Disk
    {
        public string DevicePath { get; set; }
        public uint DiskIndex { get; set; }
        public bool DeviceHotplug { get; set; }
        public bool MediaRemovable { get; set; }
        public ulong DiskSize { get; set; }
        public long UnallocatedSpace { get; set; }
        public string Vendor { get; set; }
        public string ProductId { get; set; }
        public string ProductRevision { get; set; }
        public string SerialNumber { get; set; }
        public List<Partition> Partitions { get; set; }
    }
}
