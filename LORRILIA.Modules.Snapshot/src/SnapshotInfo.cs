using System.Collections.Generic;
using LORRILIA.Modules.Snapshot.MemoryDevices;
using LORRILIA.Modules.Snapshot.OperatingSystem;

namespace LORRILIA.Modules.Snapshot
{
    /// <summary>
    /// The machine's inventory, one list per category, as the baseline file keeps it (older form: SnapshotInfo of Checkup and SystemInformation).
    /// </summary>
    internal class SnapshotInfo
    {
        public SnapshotInfo()
        {
            HardDrives = new List<SnapshotHardDriveInfo>();
            Programs = new List<SnapshotDeviceInfo>();
            VideoCards = new List<SnapshotDeviceInfo>();
            Processors = new List<SnapshotDeviceInfo>();
            Memory = new SnapshotMemoryInfo();
            Motherboard = new List<SnapshotDeviceInfo>();
            Network = new List<SnapshotDeviceInfo>();
            SoundCards = new List<SnapshotDeviceInfo>();
            StartupPrograms = new List<SnapshotDeviceInfo>();
            DisplayDevices = new List<SnapshotDeviceInfo>();
            Keyboards = new List<SnapshotDeviceInfo>();
            Printers = new List<SnapshotDeviceInfo>();
            MouseDevices = new List<SnapshotDeviceInfo>();
            WebBrowsers = new List<SnapshotDeviceInfo>();
            CdRomDrives = new List<SnapshotDeviceInfo>();
            OperatingSystems = new List<SnapshotOperatingSystemInfo>();
        }

        public string DateOfCreation { get; set; }
        public List<SnapshotHardDriveInfo> HardDrives { get; set; }
        public List<SnapshotDeviceInfo> Programs { get; set; }
        public List<SnapshotDeviceInfo> VideoCards { get; set; }
        public List<SnapshotDeviceInfo> Processors { get; set; }
        public SnapshotMemoryInfo Memory { get; set; }
        public List<SnapshotDeviceInfo> Motherboard { get; set; }
        public List<SnapshotDeviceInfo> Network { get; set; }
        public List<SnapshotDeviceInfo> SoundCards { get; set; }
        public List<SnapshotDeviceInfo> StartupPrograms { get; set; }
        public List<SnapshotDeviceInfo> DisplayDevices { get; set; }
        public List<SnapshotDeviceInfo> Keyboards { get; set; }
        public List<SnapshotDeviceInfo> Printers { get; set; }
        public List<SnapshotDeviceInfo> MouseDevices { get; set; }
        public List<SnapshotDeviceInfo> WebBrowsers { get; set; }
        public List<SnapshotDeviceInfo> CdRomDrives { get; set; }
        public List<SnapshotOperatingSystemInfo> OperatingSystems { get; set; }

        /// <summary>
        /// Drops every category, so that the caller can put back the one it answers with.
        /// </summary>
        public void Clear()
        {
            HardDrives = null;
            Programs = null;
            VideoCards = null;
            Processors = null;
            Memory = null;
            Motherboard = null;
            Network = null;
            SoundCards = null;
            StartupPrograms = null;
            DisplayDevices = null;
            Keyboards = null;
            Printers = null;
            MouseDevices = null;
            WebBrowsers = null;
            CdRomDrives = null;
            OperatingSystems = null;
        }
    }
}
