/*
 * Factory contract that hands out each data-access interface of this namespace: initial values,
 * FPSMBios, machine, debug, settings and system monitor.
 */
using LORRILIA.Modules.Support;
using LORRILIA.Modules.Support.Business;

namespace LORRILIA.Modules.Support.DataInterface
{
    internal interface IDataFactory
    {
        IInitialValuesData GetInitialValuesData();

        IFPSMBiosData GetFPSMBiosData();

        IMachineData GetMachineData();

        IDebugData GetDebugData();

        ISettingsData GetSettingsData();

        ISystemMonitorData GetSystemData();

    }
}
