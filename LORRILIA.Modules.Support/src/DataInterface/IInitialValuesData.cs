/*
 * Contract for initial values as strings: BIOS version, product info, and installed and current UI
 * culture.
 */
namespace LORRILIA.Modules.Support.DataInterface
{
    interface IInitialValuesData
    {
        string GetBIOSVersion();
        string GetProductInfo();
        string GetInstalledUICulture();
        string GetCurrentUICulture();
    }
}
