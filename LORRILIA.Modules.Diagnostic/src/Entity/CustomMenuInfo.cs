/*
 * Models a custom menu as a menu holding tabs, and tabs holding items, with error flags at the
 * menu and item levels. No list is created here, so Tabs and MenuItems stay null until assigned.
 */
using System.Collections.Generic;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class CustomMenuInfo
    {
        public List<CustomMenuTabInfo> Tabs { get; set; }
        public bool HasErrors { get; set; }
        public string LogoPath { get; set; }
    }

    class CustomMenuItemInfo
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public string Type { get; set; }
        public string IconPath { get; set; }
        public string Command { get; set; }
        public string Parameters { get; set; }
        /// <summary>
        /// Marks a problem with this single item, kept apart from the menu-wide HasErrors.
        /// </summary>
        public bool HasError { get; set; }
    }

    class CustomMenuTabInfo
    {
        public string Id { get; set; }
        public string Label { get; set; }
        public string IconPath { get; set; }
        public string Description { get; set; }
        public List<CustomMenuItemInfo> MenuItems { get; set; }
    }
}
