/*
 * Data source that returns one CPUInfo per processor and inherits the machine-family checks of
 * IData.
 */
using System.Collections.Generic;
using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal interface IProcessorData : IData
    {
        List<CPUInfo> GetCPU();
    }
}
