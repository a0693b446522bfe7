/*
 * Factory that hands out each low-level data source of the diagnostic module, one getter per
 * interface, so callers depend on the interfaces rather than on concrete classes. It covers
 * machine, battery for both families, memory, storage, event log, settings, snapshot, predictive,
 * debug and system monitor data.
 */
namespace LORRILIA.Modules.Diagnostic.DataInterface
{
    internal interface IDataFactory
    {
        IInitialValuesData GetInitialValuesData();

        IFPSMBiosData GetFPSMBiosData();

        IMachineData GetMachineData();

        IPredictiveData GetPredictiveData();

        IDebugData GetDebugData();

        IMemoryData GetMemoryData();

        IEventLogData GetEventLogData();

        IBatteryThinkData GetThinkBatteryData();

        IBatteryIdeaData GetIdeaBatteryData();

        ISnapshotData GetSnapshotData();

        IStorageDeviceData GetStorageDeviceData();

        ISettingsData GetSettingsData();

        ISystemMonitorData GetSystemData();
    }
}
