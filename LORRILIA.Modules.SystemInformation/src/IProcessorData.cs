using System.Collections.Generic;
using LORRILIA.Modules.SystemInformation.Entity;

namespace LORRILIA.Modules.SystemInformation
{
    internal interface IProcessorData : IData
    {
        List<CPUInfo> GetCPU();
    }
}
