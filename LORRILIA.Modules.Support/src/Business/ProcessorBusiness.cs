/*
 * Returns processor details by passing each GetInformation call straight to a processor data
 * source, either a new ProcessorData or one given to the constructor.
 */
using System.Collections.Generic;
using LORRILIA.Modules.Support.DataInterface;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Support.Entity;

namespace LORRILIA.Modules.Support.Business {
    class ProcessorBusiness : Business<List<CPUInfo>, IProcessorData> {
        public ProcessorBusiness(): base() {
            data = new ProcessorData();
        }
        public ProcessorBusiness(IProcessorData data) : base(data) { }

        public override List<CPUInfo> GetInformation() {
            return data.GetCPU();
        }

    }
}
