/*
 * Source of the physical memory arrays, each described by a PhysicalMemoryArrayInfo.
 */
using System.Collections.Generic;
using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.DataInterface
{
    internal interface IMemoryData
    {
        IEnumerable<PhysicalMemoryArrayInfo> GetPhysicalMemoryArrays();
    }
}
