/*
 * Declares one method that returns the FPSMBios information as a string.
 */
namespace LORRILIA.Modules.Checkup.DataInterface
{
    interface IFPSMBiosData
    {
        string GetFPSMBiosInfo();
    }
}
