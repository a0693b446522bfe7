/*
 * Shared IData implementation that answers each machine-family and chassis question from the
 * SMBIOS summary parsed by FPSMBiosMonitorBusiness. Each method builds a new monitor with a new
 * DataFactory. The monitor's cache key is its type name, though, so after the first parse the
 * answers come from the shared cached result.
 */
using LORRILIA.Modules.Support.DataInterface;
using LORRILIA.Modules.Support.Data;

namespace LORRILIA.Modules.Support.Business
{
    internal abstract class Data : IData
    {
        #region IData Members
        public bool IsThinkPad()
        {
            FPSMBiosMonitorBusiness fpsmBiosMonitorBusiness = new FPSMBiosMonitorBusiness( new DataFactory() );
            return fpsmBiosMonitorBusiness.IsThinkFamily();
        }

        public bool IsIdea()
        {
            FPSMBiosMonitorBusiness fpsmBiosMonitorBusiness = new FPSMBiosMonitorBusiness( new DataFactory() );
            return fpsmBiosMonitorBusiness.IsIdeaFamily();
        }

        public bool IsNotebook()
        {
            FPSMBiosMonitorBusiness fpsmBiosMonitorBusiness = new FPSMBiosMonitorBusiness( new DataFactory() );
            return fpsmBiosMonitorBusiness.IsNotebook();
        }

        public bool IsEdge()
        {
            // Edge reads MachineTypeExtension, not the MachineType used by the two family checks
            // above.
            FPSMBiosMonitorBusiness fpsmBiosMonitorBusiness = new FPSMBiosMonitorBusiness(new DataFactory());
            return fpsmBiosMonitorBusiness.IsThinkPadEdgeExtension();
        }

        public bool IsEvritra() {
            FPSMBiosMonitorBusiness fpsmBiosMonitorBusiness = new FPSMBiosMonitorBusiness(new DataFactory());
            return fpsmBiosMonitorBusiness.IsEvritraMachine();
        }

        #endregion
    }
}
