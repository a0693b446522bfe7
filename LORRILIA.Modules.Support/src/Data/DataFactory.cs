/*
 * Supplies the data-access objects the business classes use, building a new instance on every call
 * with no caching, so each caller gets its own object.
 */
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Support.DataInterface;

namespace LORRILIA.Modules.Support.Data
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
