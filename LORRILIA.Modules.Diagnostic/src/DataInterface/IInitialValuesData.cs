/*
 * Source of start-up values: BIOS version, product info, and the installed and current UI cultures
 * as strings.
 */
namespace LORRILIA.Modules.Diagnostic.DataInterface
{
    internal interface IInitialValuesData
    {
        string GetBIOSVersion();

        string GetProductInfo();

        string GetInstalledUICulture();

        string GetCurrentUICulture();
    }
}
