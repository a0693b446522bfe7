namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class WMIOperatingSystem
    {
        public string Caption { get; set; }

        public string SystemDirectory { get; set; }
    }
}
