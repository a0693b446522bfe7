/*
 * Extends a snapshot device entry with a list of physical memory entries and a lookup that finds
 * one entry by device id.
 */
using LORRILIA.Core.Helper;
using System;
using System.Collections.Generic;

namespace LORRILIA.Modules.Checkup.Entity.Snapshot
{
    class SnapshotMemoryInfo : SnapshotDeviceInfo
    {
        public List<SnapshotDeviceInfo> PhysicalMemories { get; set; }

        public SnapshotDeviceInfo GetPhysicalMemory(string deviceId)
        {
            // Creates an empty list when none is set, so a lookup returns null instead of
            // throwing, and the list stays non-null afterward.
            if(this.PhysicalMemories == null)
            {
                this.PhysicalMemories = new List<SnapshotDeviceInfo>();
            }

            return this.PhysicalMemories.Find(delegate (SnapshotDeviceInfo m) { return StringHelper.Equals(m.DeviceId, deviceId); });
        }
    }
}
