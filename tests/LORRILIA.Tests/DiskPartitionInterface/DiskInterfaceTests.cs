using System;
using System.Collections.Generic;
using System.IO;
using DiskPartitionInterface;
using Xunit;

namespace LORRILIA.Tests.DiskPartitionInterface
{
    public class DiskInterfaceTests
    {
        [Fact]
        public void GetDisksReadsDisksPartitionsAndVolumesFromWmi()
        {
            // tests/LORRILIA.Tests/bin/Debug -> tests/LORRILIA.Tests/DiskPartitionInterface/storage.json
            string repository = Path.Combine(Path.GetDirectoryName(typeof(DiskInterfaceTests).Assembly.Location), "../../DiskPartitionInterface/storage.json");
            Environment.SetEnvironmentVariable("LORRILIA_WMI_REPOSITORY", repository);
            try
            {
                List<Disk> disks = new DiskInterface().GetDisks();

                Assert.Equal(2, disks.Count);
                Disk mbr = disks[0];
                Assert.Equal(256060514304UL, mbr.DiskSize);
                Assert.Equal(256060514304L - 214748364800L - 8589934592L, mbr.UnallocatedSpace);
                Assert.False(mbr.DeviceHotplug);
                Assert.Equal(2, mbr.Partitions.Count);
                Partition system = mbr.Partitions[0];
                Assert.Equal(PartitionStyle.MBR, system.PartitionStyle);
                Assert.Equal(MBRPartitionType.InstallableFileSystem, system.MBRPartitionType);
                Assert.True(system.BootIndicator);
                Assert.Equal(new[] { "C:\\" }, system.Volume.Paths);
                Assert.Equal(53687091200UL, system.Volume.FreeSpace);
                // A partition that holds no volume (hibernation) has none.
                Assert.Equal(MBRPartitionType.HibernatePartition, mbr.Partitions[1].MBRPartitionType);
                Assert.Null(mbr.Partitions[1].Volume);

                Disk gpt = disks[1];
                Assert.True(gpt.DeviceHotplug);
                Assert.Equal(1000204886016L - 900000000000L, gpt.UnallocatedSpace);
                Partition data = Assert.Single(gpt.Partitions);
                Assert.Equal(PartitionStyle.GPT, data.PartitionStyle);
                Assert.Equal(GPTPartitionType.BasicData, data.GPTPartitionType);
                Assert.Equal(900000000000L, data.PartitionLength);
                Assert.Equal("BACKUP", data.Volume.Label);
                Assert.Equal("exFAT", data.Volume.FileSystem);
                Assert.Equal(899999997952UL, data.Volume.Capacity);
                Assert.Equal(450000000000UL, data.Volume.FreeSpace);
            }
            finally
            {
                Environment.SetEnvironmentVariable("LORRILIA_WMI_REPOSITORY", null);
            }
        }
    }
}
