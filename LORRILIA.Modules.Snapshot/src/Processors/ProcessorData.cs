#region using

using System;
using System.Collections.Generic;

using System.Management;

using LORRILIA.Core;

#endregion

namespace LORRILIA.Modules.Snapshot.Processors
{
    class ProcessorData
    {
        #region Public Methods

        public List<CPUInfo> GetCPU()
        {
            List<CPUInfo> collection = new List<CPUInfo>();

            try
            {
                ManagementObjectSearcher cpu = new ManagementObjectSearcher(@"root\CIMV2", "SELECT DeviceID, NumberOfLogicalProcessors, Name, Manufacturer, NumberOfCores FROM Win32_Processor");

                CPUInfo info;

                foreach (ManagementObject mb in cpu.Get())
                {
                    info = new CPUInfo();
                    info.DeviceID = Core.Util.GetValue(mb["DeviceID"]);
                    info.Name = Core.Util.GetValue(mb["Name"]);
                    info.Manufacturer = Core.Util.GetValue(mb["Manufacturer"]);
                    info.Core = Core.Util.GetValue(mb["NumberOfCores"]);
                    info.NumberOfLogicalProcessors = Core.Util.GetValue(mb["NumberOfLogicalProcessors"]);

                    collection.Add(info);
                }
            }
            catch (Exception ex)
            {
                LORRILIA.Core.ErrorHandler.getInstance().Handle(ex);
            }

            return collection;
        }

        #endregion
    }
}
