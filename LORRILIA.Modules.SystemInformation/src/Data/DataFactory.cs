using LORRILIA.Modules.SystemInformation.DataInterface;

namespace LORRILIA.Modules.SystemInformation.Data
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

        public IPredictiveData GetPredictiveData()
        {
            return new PredictiveData();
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

        public IBatteryThinkData GetThinkBatteryData()
        {
            return new BatteryThinkData();
        }

        public IBatteryIdeaData GetIdeaBatteryData()
        {
            return new BatteryIdeaData();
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
