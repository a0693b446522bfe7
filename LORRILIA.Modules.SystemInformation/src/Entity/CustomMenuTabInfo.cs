/*
 * One menu tab with its id, label, icon path, description and list of CustomMenuItemInfo entries.
 */
using System.Collections.Generic;
namespace LORRILIA.Modules.SystemInformation.Entity
{
    class CustomMenuTabInfo
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public string IconPath { get; set; }
        public string Description { get; set; }
        
        public List<CustomMenuItemInfo> MenuItems { get; set; }
    }

}
