namespace LORRILIA.Modules.SystemInformation.DataInterface
{
    internal interface IInitialValuesData
    {
        string GetBIOSVersion();

        string GetProductInfo();

        string GetInstalledUICulture();

        string GetCurrentUICulture();
    }
}
