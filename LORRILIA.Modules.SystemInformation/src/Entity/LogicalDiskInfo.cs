/*
 * Describes one logical volume: identifiers, file system, free and total size, a boot-volume flag,
 * the owning disk's device id and an optional alert.
 */
using LORRILIA.Core.Alerts;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class LogicalDiskInfo
    {
        public string Caption { get; set; }
        public string DeviceID { get; set; }
        public string FileSystem { get; set; }
        public long FreeSpace { get; set; }
        public long Size { get; set; }
        public string VolumeName { get; set; }
        public string Dsk_DeviceID { get; set; }
        public bool BootVolume { get; set; }
        public Alert Alert { get; set; }
        /// <summary>
        /// Computed on every read as Size minus FreeSpace; for example, Size 500 and FreeSpace 120
        /// give 380. The setter discards whatever is assigned, so the value always follows the
        /// other two fields.
        /// </summary>
        public long UsedSpace
        {
            get
            {
                return (Size - FreeSpace);
            }
            set
            {
            }
        }
    }
}
