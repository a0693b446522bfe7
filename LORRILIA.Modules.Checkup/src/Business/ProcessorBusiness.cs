/*
 * Returns the CPU list by delegating to an IProcessorData source, either one injected through the
 * constructor or a ProcessorData created by the parameterless constructor.
 */
using LORRILIA.Modules.Checkup.Entity;
using System.Collections.Generic;
using LORRILIA.Modules.Checkup.Aspect;
using LORRILIA.Modules.Checkup.Entity.Attribute;
using LORRILIA.Modules.Checkup.Business.DataAccess.Interfaces;
using LORRILIA.Modules.Checkup.Business.DataAccess;

namespace LORRILIA.Modules.Checkup.Business
{
    [CanExecute]
    [LogAspect]
    internal class ProcessorBusiness : Business<List<CPUInfo>, IProcessorData>
    {

        public ProcessorBusiness() { data = new ProcessorData();}

        public ProcessorBusiness(IProcessorData data) : base(data){}

       [CanExecute]
        public override List<CPUInfo> GetInformation()
        {
            // No caching or filtering happens here; the data layer's list is returned as is.
            return data.GetCPU();
        }

    }
}
