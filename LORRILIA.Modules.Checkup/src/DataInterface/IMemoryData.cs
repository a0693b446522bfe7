/*
 * Declares an enumerable read of physical memory array entries.
 */
using LORRILIA.Modules.Checkup.Entity;
using System.Collections.Generic;

namespace LORRILIA.Modules.Checkup.DataInterface
{
    interface IMemoryData
    {
        IEnumerable<PhysicalMemoryArrayInfo> GetPhysicalMemoryArrays();
    }
}
