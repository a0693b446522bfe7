/*
 * Contract that exposes processor details as a list of CPUInfo entries.
 */
using LORRILIA.Modules.Support.Entity;
using System.Collections.Generic;

namespace LORRILIA.Modules.Support.Business
{
    interface IProcessorData : IData
    {
        List<CPUInfo> GetCPU();
    }
}
