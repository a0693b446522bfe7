using System.Collections.Generic;
using LORRILIA.Modules.SystemInformation.Entity;

namespace LORRILIA.Modules.SystemInformation.DataInterface
{
    internal interface IMemoryData
    {
        IEnumerable<PhysicalMemoryArrayInfo> GetPhysicalMemoryArrays();
    }
}
