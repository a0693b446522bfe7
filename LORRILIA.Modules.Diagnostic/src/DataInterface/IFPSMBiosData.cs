/*
 * Source of the FPSMBios information, returned as a single string.
 */
namespace LORRILIA.Modules.Diagnostic.DataInterface
{
    internal interface IFPSMBiosData
    {
        string GetFPSMBiosInfo();
    }
}
