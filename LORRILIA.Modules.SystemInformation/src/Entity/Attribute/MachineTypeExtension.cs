using System;

namespace LORRILIA.Modules.SystemInformation.Entity.Attribute
{
    /// <summary>
    /// Enumeration of machine extension
    /// </summary>
    public static class MachineTypeExtension
    {
        public const String THINK_PAD_EDGE = "THINKPADEDGE";
         /// <summary>
         /// Same text as MachineType.IDEA_PAD, so one string matches both.
         /// </summary>
         public const String IDEA_PAD = "IDEAPAD";
    }
}
