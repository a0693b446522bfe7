/*
 * Records a memory device's physical memory modules and page file, and finds a module by its
 * device ID.
 */
using System.Collections.Generic;
using LORRILIA.Core;

namespace LORRILIA.Modules.Snapshot.MemoryDevices
{
    public class SnapshotMemoryInfo : SnapshotDeviceInfo
    {
        public List<SnapshotDeviceInfo> PhysicalMemories { get; set; }
        public SnapshotDeviceInfo PageFile { get; set; }
        public SnapshotDeviceInfo GetPhysicalMemory(string deviceId)
        {
            // A null list is replaced by an empty one, so the lookup returns null instead of
            // throwing when no modules are set.
            if (PhysicalMemories == null)
            {
                PhysicalMemories = new List<SnapshotDeviceInfo>();
            }
            return PhysicalMemories.Find(m => Core.Helper.StringHelper.Equals( m.DeviceId, deviceId));
        }
    }
}
