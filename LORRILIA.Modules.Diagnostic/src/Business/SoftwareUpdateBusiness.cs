namespace LORRILIA.Modules.Diagnostic.Business
{
    /// <summary>
    /// The latestUpdatesScreen is served by module 010's SoftwareUpdateBusiness; the status list here only asks whether that screen is
    /// valid, and 010's SoftwareUpdateBusiness.IsValid() answers false.
    /// </summary>
    internal class SoftwareUpdateBusiness
    {
        public bool IsValid()
        {
            return false;
        }
    }
}
