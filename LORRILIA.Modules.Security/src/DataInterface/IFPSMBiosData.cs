namespace LORRILIA.Modules.Security.DataInterface
{
    /// <summary>
    /// Gets access to the active Fingerprint Service Memory block
    /// </summary>
    internal interface IFPSMBiosData
    {
        /// <summary>
        /// Get the verso FPS_SM BIOS data.
        /// </summary>
        /// <remarks>
        /// This is the new interface definition for Verso and will only
        /// read the latest data from the bios, also used by both DAL's
        /// </remarks>
        /// <returns>latest verso FPSM bangdata</returns>
        string GetFPSMBiosInfo();
    }
}
