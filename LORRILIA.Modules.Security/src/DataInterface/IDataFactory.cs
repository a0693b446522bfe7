/*
 * Factory contract handing out the BIOS, machine and debug data accessors.
 */
namespace LORRILIA.Modules.Security.DataInterface
{
    internal interface IDataFactory
    {
        IFPSMBiosData GetFPSMBiosData();

        IMachineData GetMachineData();

        IDebugData GetDebugData();
    }
}
