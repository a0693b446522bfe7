/*
 * Supplies the processor list by delegating to an IProcessorData, either one passed in or a newly
 * created ProcessorData.
 */
#region using

using System.Collections.Generic;


using LORRILIA.Core;
using LORRILIA.Modules.SystemInformation.Entity;
using LORRILIA.Modules.SystemInformation.DataInterface;

#endregion

namespace LORRILIA.Modules.SystemInformation.Business
{
    class ProcessorBusiness : Business<List<CPUInfo>, IProcessorData>
    {
        #region Constructor

        public ProcessorBusiness()
        {
            // The parameterless constructor wires in the WMI-based ProcessorData defined alongside
            // this class.
            bs = new ProcessorData();
        }

        public ProcessorBusiness(IProcessorData data)
            : base(data)
        {
        }

        #endregion

        #region Public Methods

        public override List<CPUInfo> GetInformation()
        {
            return bs.GetCPU();
        }

        #endregion
    }
}
