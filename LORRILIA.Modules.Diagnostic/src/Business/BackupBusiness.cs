namespace LORRILIA.Modules.Diagnostic.Business
{
    /// <summary>
    /// The backupScreen is served by module SystemInformation's BackupBusiness; the status list here only asks whether that screen is
    /// valid, and SystemInformation's BackupBusiness.IsValid() answers false.
    /// </summary>
    internal class BackupBusiness
    {
        public bool IsValid()
        {
            return false;
        }
    }
}
