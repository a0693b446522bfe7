using System.Collections.Generic;
using System.Management;
using LORRILIA.Core;
using LORRILIA.Modules.Diagnostic.DataInterface;
using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.Data
{
    class MemoryData : IMemoryData
    {
        const string WMI_ROOT_PATH = "root\\CIMV2";

        public IEnumerable<PhysicalMemoryArrayInfo> GetPhysicalMemoryArrays()
        {
            ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                WMI_ROOT_PATH, "SELECT MaxCapacity, MemoryDevices FROM Win32_PhysicalMemoryArray");
            return PopulatePhysicalMemoryArrayListFromWMIQuery(searcher);
        }

        private IEnumerable<PhysicalMemoryArrayInfo> PopulatePhysicalMemoryArrayListFromWMIQuery(ManagementObjectSearcher searcher)
        {
            foreach (ManagementObject queryObj in searcher.Get())
            {                
                yield return new PhysicalMemoryArrayInfo
                {
                    MaxCapacity = Util.GetValue(queryObj["MaxCapacity"]),
                    MemoryDevices = Util.GetValue(queryObj["MemoryDevices"])
                };
            }
        }
    }
}
