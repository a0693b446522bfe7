/*
 * Declares one getter for each data-access interface, so callers get every reader from a single
 * factory object; note that GetSystemData returns ISystemMonitorData.
 */
namespace LORRILIA.Modules.Checkup.DataInterface
{
    interface IDataFactory
    {
        IInitialValuesData GetInitialValuesData();
        IFPSMBiosData GetFPSMBiosData();
        IMachineData GetMachineData();
        IDebugData GetDebugData();
        IMemoryData GetMemoryData();
        IEventLogData GetEventLogData();
        ISnapshotData GetSnapshotData();
        IStorageDeviceData GetStorageDeviceData();
        ISettingsData GetSettingsData();
        ISystemMonitorData GetSystemData();
    }
}
