namespace LORRILIA.Modules.Support.Entity
{
    /// <summary>
    /// Return Operating System Name.
    /// </summary>
    internal class WMIOperatingSystem
    {
        public string Caption { get; set; }
        public string SystemDirectory { get; set; }
    }
}
