/*
 * Alert levels as strings, with None a real value rather than null or empty.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Enumeration
{
    static class AlertType
    {
        public const String NONE = "None";
        public const String CRITICAL = "Critical";
        public const String NON_CRITICAL = "NonCritical";
    }
}
