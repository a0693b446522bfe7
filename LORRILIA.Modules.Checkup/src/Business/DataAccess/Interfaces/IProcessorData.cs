/*
 * Declares one read that returns CPUInfo entries, alongside the checks inherited from IData.
 */
using LORRILIA.Modules.Checkup.Entity;
using System.Collections.Generic;

namespace LORRILIA.Modules.Checkup.Business.DataAccess.Interfaces
{
    interface IProcessorData : LORRILIA.Modules.Checkup.Business.DataAccess.Interfaces.IData
    {
        List<CPUInfo> GetCPU();
    }
}
