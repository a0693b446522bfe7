namespace LORRILIA.Core.Helper
{
    /// <summary>
    /// Extra family strings; IDEA_PAD has the same value as MachineType.IDEA_PAD.
    /// </summary>
    public static class MachineTypeExtension
    {
        public const string THINK_PAD_EDGE = "THINKPADEDGE";
        public const string IDEA_PAD = "IDEAPAD";
    }
}
