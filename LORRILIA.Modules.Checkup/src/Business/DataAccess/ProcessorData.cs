/*
 * Queries WMI's Win32_Processor class in the root\CIMV2 namespace and turns each returned
 * processor into a CPUInfo, passing every selected property through Util.GetValue. Any exception
 * raised while querying or iterating goes to the shared ErrorHandler, and the list is still
 * returned. A caller can therefore receive an empty or partly filled list instead of an exception,
 * and has to treat a short list as a possible failure.
 */
using System;
using System.Management;
using LORRILIA.Core;
using System.Collections.Generic;
using LORRILIA.Modules.Checkup.Entity;
using LORRILIA.Modules.Checkup.Aspect;
using LORRILIA.Modules.Checkup.Business.DataAccess.Interfaces;

namespace LORRILIA.Modules.Checkup.Business.DataAccess
{
    class ProcessorData : Data, IProcessorData
    {
        public List<CPUInfo> GetCPU()
        {
            List<CPUInfo> lstCPUs = new List<CPUInfo>();
            try
            {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT DeviceID, NumberOfLogicalProcessors, Name, Manufacturer, NumberOfCores FROM Win32_Processor");

                foreach (ManagementObject queryObj in searcher.Get())
                {
                    CPUInfo processor = new CPUInfo();
                    processor.DeviceID = Util.GetValue(queryObj["DeviceID"]);
                    processor.Name = Util.GetValue(queryObj["Name"]);
                    processor.Manufacturer = Util.GetValue(queryObj["Manufacturer"]);
                    processor.Core = Util.GetValue(queryObj["NumberOfCores"]);
                    processor.NumberOfLogicalProcessors = Util.GetValue(queryObj["NumberOfLogicalProcessors"]);

                    lstCPUs.Add(processor);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
            return lstCPUs;
        }
    }
}
