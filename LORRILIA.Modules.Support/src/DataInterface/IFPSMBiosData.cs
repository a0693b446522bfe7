/*
 * Contract that returns FPSMBios information as a single string.
 */
namespace LORRILIA.Modules.Support.DataInterface
{
    interface IFPSMBiosData
    {
        string GetFPSMBiosInfo();
    }
}
