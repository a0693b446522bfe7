using System.Collections.Generic;

namespace LORRILIA.Modules.Snapshot.Processors
{
    internal class Loader
    {
        public void LoadInformation(List<SnapshotDeviceInfo> processors, bool isBaseValue = false)
        {
            foreach (CPUInfo cpu in new ProcessorData().GetCPU())
            {
                processors.Set("SystemInfoProcessors", cpu.DeviceID, isBaseValue,
                    "Snapshot_Processor_Manufacturer", cpu.Manufacturer,
                    "Snapshot_Processor_Cores", cpu.Core,
                    "Snapshot_Processor_Name", cpu.Name);
            }
        }
    }
}
