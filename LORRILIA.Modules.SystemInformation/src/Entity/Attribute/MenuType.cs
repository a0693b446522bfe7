/*
 * Lower-case string keys for the seven top-level menus; the internal MenuType in the Enumeration
 * namespace holds the same seven values.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Entity.Attribute
{
    public static class MenuType
    {
        public const string HOME = "home";
        public const string DASHBOARD = "dashboard";
        public const string SYSTEM = "system";
        public const string SUPPORT = "support";
        public const string CHECKUP = "checkup";
        public const string SECURITY = "security";
        public const string SETTINGS = "settings";
    }
}
