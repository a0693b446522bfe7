/*
 * Queries WMI's Win32_Processor class in root\CIMV2 and turns each returned processor object into
 * a CPUInfo with its ID, name, manufacturer, core count and logical processor count, each
 * converted by Util.GetValue. Any exception goes to the error handler and the list built so far is
 * returned, so a failure yields an empty or partial list rather than an exception.
 */
using System;
using System.Collections.Generic;
using LORRILIA.Core.Helper;
using LORRILIA.Core;
using System.Management;
using LORRILIA.Modules.Support.DataInterface;
using LORRILIA.Modules.Support.Entity;

namespace LORRILIA.Modules.Support.Business {
    class ProcessorData : Data, IProcessorData {
        public List<CPUInfo> GetCPU() {
            List<CPUInfo> cpus = new List<CPUInfo>();
            try {
                ManagementObjectSearcher searcher = new ManagementObjectSearcher(@"root\CIMV2", "SELECT DeviceID, NumberOfLogicalProcessors, Name, Manufacturer, NumberOfCores FROM Win32_Processor");
                foreach (ManagementObject obj in searcher.Get()) {
                    CPUInfo cpu = new CPUInfo();
                    cpu.DeviceID = Util.GetValue(obj["DeviceID"]);
                    cpu.Name = Util.GetValue(obj["Name"]);
                    cpu.Manufacturer = Util.GetValue(obj["Manufacturer"]);
                    cpu.Core = Util.GetValue(obj["NumberOfCores"]);
                    cpu.NumberOfLogicalProcessors = Util.GetValue(obj["NumberOfLogicalProcessors"]);
                    cpus.Add(cpu);
                }
            }
            catch (Exception ex) {
                ErrorHandler.getInstance().Handle(ex);
            }
            return cpus;
        }
    }
}
