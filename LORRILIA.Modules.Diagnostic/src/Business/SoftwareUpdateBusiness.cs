namespace LORRILIA.Modules.Diagnostic.Business
{
    /// <summary>
    /// The latestUpdatesScreen is served by module SystemInformation's SoftwareUpdateBusiness; the status list here only asks whether that screen is
    /// valid, and SystemInformation's SoftwareUpdateBusiness.IsValid() answers false.
    /// </summary>
    internal class SoftwareUpdateBusiness
    {
        public bool IsValid()
        {
            return false;
        }
    }
}
