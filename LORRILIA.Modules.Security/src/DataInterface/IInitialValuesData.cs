namespace LORRILIA.Modules.Security.DataInterface
{
    internal interface IInitialValuesData
    {
        /// <summary>
        /// Returns the BIOS version string in the form "XXXXn,N.NN,Vn.nnn"
        /// </summary>
        /// <returns> string BIOS version or blank</returns>
        string GetBIOSVersion();

        /// <summary>
        /// Returns a string containing the product or pid.
        /// </summary>
        /// <returns></returns>
        string GetProductInfo();

        /// <summary>
        /// Installed and current UI cultures can differ, so callers should not treat these two
        /// values as interchangeable.
        /// </summary>
        string GetInstalledUICulture();

        string GetCurrentUICulture();
    }
}
