/*
 * Declares string reads of the BIOS version, the product info, and the installed and current UI
 * cultures.
 */
namespace LORRILIA.Modules.Checkup.DataInterface
{
    interface IInitialValuesData
    {
        string GetBIOSVersion();
        string GetProductInfo();

        string GetInstalledUICulture();

        string GetCurrentUICulture();
    }
}
