namespace DiskPartitionInterface
{
    public class Partition
    {
        public PartitionStyle PartitionStyle { get; set; }
        public MBRPartitionType MBRPartitionType { get; set; }
        public GPTPartitionType GPTPartitionType { get; set; }
        public long PartitionLength { get; set; }
        public uint PartitionNumber { get; set; }
        public bool BootIndicator { get; set; }
        /// <summary>null when the partition holds no volume</summary>
        public Volume Volume { get; set; }
    }
}
