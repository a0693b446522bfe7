/*
 * String constants naming machine families; IDEA's value differs from its member name, so compare
 * against the constant rather than the name's text.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Entity.Attribute
{
    /// <summary>
    /// Enumeration of machine type
    /// </summary>
    public static class MachineType
    {
        public const String THINK = "THINK";
        public const String THINK_PAD = "THINKPAD";
        public const String IDEA_PAD = "IDEAPAD";
        public const String IDEA = "LENOVOCONSUMER";
        public const String RESERVED = "RESERVED";
    }
}
