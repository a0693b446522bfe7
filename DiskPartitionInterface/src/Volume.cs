using System.Collections.Generic;

namespace DiskPartitionInterface
{
    public class Volume
    {
        /// <summary>Mount points (drive letters, folders), e.g. "C:\"</summary>
        public List<string> Paths { get; set; }
        public string Label { get; set; }
        public string FileSystem { get; set; }
        public ulong Capacity { get; set; }
        public ulong FreeSpace { get; set; }
    }
}
