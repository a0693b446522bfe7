/*
 * Memory snapshot that adds a list of physical memory devices to the base snapshot. It also
 * provides a lookup by device id.
 */
using LORRILIA.Core.Helper;
using System.Collections.Generic;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class SnapshotMemoryInfo : SnapshotDeviceInfo
    {
        public List<SnapshotDeviceInfo> PhysicalMemories { get; set; }
        /// <summary>
        /// Creates the list if it is null, so PhysicalMemories is never null after a call. It
        /// returns the first device whose id matches according to StringHelper.Equals, or null if
        /// none does.
        /// </summary>
        public SnapshotDeviceInfo GetPhysicalMemory(string deviceId) 
        {
            if(PhysicalMemories == null)
            {
                PhysicalMemories = new List<SnapshotDeviceInfo>();
            }

            return PhysicalMemories.Find(delegate (SnapshotDeviceInfo m) {
                return StringHelper.Equals(m.DeviceId, deviceId); 
            });
        }
    }
}
