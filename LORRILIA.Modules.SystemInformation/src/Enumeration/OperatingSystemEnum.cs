/*
 * Internal Windows version tags, the same three strings as the public class.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Enumeration
{
    static class OperatingSystemEnum
    {
        public const String Win8 = "Win8";
        public const String Win7 = "Win7";
        public const String XP = "XP";
    }
}
