/*
 * Returns the CPU list from an IProcessorData source, and the parameterless constructor uses the
 * WMI-backed ProcessorData.
 */
using System.Collections.Generic;
using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.Business
{
	internal class ProcessorBusiness : Business<List<CPUInfo>, IProcessorData>
	{
		public ProcessorBusiness()
		{
			data = new ProcessorData();
		}

		public ProcessorBusiness(IProcessorData data)
			: base(data)
		{
		}

		public override List<CPUInfo> GetInformation()
		{
			return data.GetCPU();
		}
	}
}
