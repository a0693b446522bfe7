/*
 * Groups the menu tabs with an error flag and the path of a logo image.
 */
using System.Collections.Generic;
namespace LORRILIA.Modules.SystemInformation.Entity
{
    class CustomMenuInfo
    {
        public List<CustomMenuTabInfo> Tabs { get; set; }
        public bool HasErrors { get; set; }
        public string LogoPath { get; set; }
    }
}
