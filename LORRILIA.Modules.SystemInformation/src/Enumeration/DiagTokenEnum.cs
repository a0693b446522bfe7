/*
 * Internal diagnostic token strings for memory, storage and wireless, matched as exact text.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Enumeration
{
    static class DiagTokenEnum 
    {
        public const String MEMORY = "Memory";
        public const String STORAGE = "Storage";
        public const String WIRELESS = "Wireless";
    }
}
