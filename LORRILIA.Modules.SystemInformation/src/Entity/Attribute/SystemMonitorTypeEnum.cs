/*
 * Upper-case string tags for the two monitored kinds, memory and storage.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Entity.Attribute
{
    public static class SystemMonitorTypeEnum 
    {
        public const string MEMORY = "MEMORY";
        public const string STORAGE = "STORAGE";
    }
}
