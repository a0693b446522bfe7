using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Checkup.DataInterface;

namespace LORRILIA.Modules.Checkup.Data
{
    internal class DataFactory : IDataFactory
    {
        public IInitialValuesData GetInitialValuesData()
        {
            return new InitialValuesData();
        }

        public IFPSMBiosData GetFPSMBiosData()
        {
            return new FPSMBiosData();
        }

        public IMachineData GetMachineData()
        {
            return new MachineData();
        }

        public IDebugData GetDebugData()
        {
            return new DebugData();
        }

        public IMemoryData GetMemoryData()
        {
            return new MemoryData();
        }

        public IEventLogData GetEventLogData()
        {
            return new EventLogData();
        }

        public ISnapshotData GetSnapshotData()
        {
            return new SnapshotData();
        }

        public IStorageDeviceData GetStorageDeviceData()
        {
            return new StorageDeviceData();
        }

        public ISettingsData GetSettingsData()
        {
            return new SettingsData();
        }

        public ISystemMonitorData GetSystemData()
        {
            return new SystemMonitorData();
        }
    }
}
