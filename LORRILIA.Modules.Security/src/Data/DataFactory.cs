using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Security.DataInterface;

namespace LORRILIA.Modules.Security.Data
{
    internal class DataFactory : IDataFactory
    {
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
    }
}
