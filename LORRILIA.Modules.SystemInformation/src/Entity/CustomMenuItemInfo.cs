/*
 * One menu entry: its id, label, type, icon path, command with its parameters, and its own error
 * flag.
 */
namespace LORRILIA.Modules.SystemInformation.Entity
{
    class CustomMenuItemInfo
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public string Type { get; set; }
        public string IconPath { get; set; }
        public string Command { get; set; }
        public string Parameters { get; set; }
        public bool HasError { get; set; }
    }
}
