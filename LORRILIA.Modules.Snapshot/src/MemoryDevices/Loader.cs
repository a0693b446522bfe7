using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using LORRILIA.Core;
using LORRILIA.Core.SystemInfo.Smbios;
using LORRILIA.Core.Windows;

namespace LORRILIA.Modules.Snapshot.MemoryDevices
{
    internal class Loader
    {
        public void LoadInformation(SnapshotMemoryInfo memory, bool isBaseValue = false)
        {
            // The memory modules as MemoryMonitorBusiness (Checkup, Diagnostic, SystemInformation) takes them from SMBIOS: no ROM or FLASH, only filled slots.
            List<FPSMBiosMemoryDevice> modules = new SmbiosInfo().Load().MemoryDevices
                .Where(m => (m.MemoryType == null || !Regex.IsMatch(m.MemoryType, "ROM|FLASH")) && m.Size > 0).ToList();
            memory.DeviceTypeName = "SystemInfoMemory";
            memory.Set(isBaseValue, "Snapshot_Memory_TotalMemory", Util.ConvertBytesToAppropriateUnit(modules.Sum(m => m.Size.Value)));
            memory.PhysicalMemories = memory.PhysicalMemories ?? new List<SnapshotDeviceInfo>();
            foreach (FPSMBiosMemoryDevice module in modules)
            {
                memory.PhysicalMemories.Set("MemoryHeader", module.DeviceLocator + module.BankLocator, isBaseValue,
                    "Snapshot_Memory_Manufacturer", module.MemoryManufacturer,
                    "Snapshot_Memory_SerialNumber", module.SerialNumber,
                    "Snapshot_Memory_SlotSize", Util.ConvertBytesToAppropriateUnit(module.Size.Value));
            }

            // The page files (WMI): where they lie, and the space they are given (AllocatedBaseSize, in MB).
            List<Dictionary<string, object>> pageFiles = new WMI("Win32_PageFileUsage").Query(new[] { "Name", "AllocatedBaseSize" });
            memory.PageFile = memory.PageFile ?? new SnapshotDeviceInfo { DeviceId = "PageFile", DeviceTypeName = "PageFile" };
            memory.PageFile.Set(isBaseValue,
                "Snapshot_Memory_PageFile_Location", string.Join(", ", pageFiles.Select(p => Util.GetValue(p["Name"]))),
                "Snapshot_Memory_PageFile_Size", Util.ConvertBytesToAppropriateUnit(pageFiles.Sum(p => Convert.ToDecimal(p["AllocatedBaseSize"])) * 1024 * 1024));
        }
    }
}
