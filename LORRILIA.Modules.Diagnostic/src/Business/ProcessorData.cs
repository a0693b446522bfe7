/*
 * Builds one CPUInfo per Win32_Processor WMI instance, with its device id, name, manufacturer,
 * core count and logical processor count, each read through Util.GetValue.
 */
using System;
using System.Collections.Generic;
using System.Management;
using LORRILIA.Core;
using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.Business
{
	internal class ProcessorData : Data, IProcessorData, IData
	{
		public List<CPUInfo> GetCPU()
		{
			List<CPUInfo> list = new List<CPUInfo>();
			try
			{
				ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT DeviceID, NumberOfLogicalProcessors, Name, Manufacturer, NumberOfCores FROM Win32_Processor");
				foreach (ManagementObject managementObject in managementObjectSearcher.Get())
				{
					CPUInfo cPUInfo = new CPUInfo();
					cPUInfo.DeviceID = Util.GetValue(managementObject["DeviceID"]);
					cPUInfo.Name = Util.GetValue(managementObject["Name"]);
					cPUInfo.Manufacturer = Util.GetValue(managementObject["Manufacturer"]);
					cPUInfo.Core = Util.GetValue(managementObject["NumberOfCores"]);
					cPUInfo.NumberOfLogicalProcessors = Util.GetValue(managementObject["NumberOfLogicalProcessors"]);
					list.Add(cPUInfo);
				}
			}
			catch (Exception handle)
			{
				ErrorHandler.getInstance().Handle(handle);
			}
			return list;
		}
	}
}
