/*
 * Holds an operating system's caption and system directory as strings.
 */
namespace LORRILIA.Modules.Checkup.Entity
{
    class WMIOperatingSystem
    {
        public string Caption { get; set; }
        public string SystemDirectory { get; set; }
    }
}
