namespace LORRILIA.Core.Helper
{
    /// <summary>
    /// Windows version labels; inside this namespace, the name OperatingSystem resolves to this
    /// class, not System.OperatingSystem.
    /// </summary>
    public static class OperatingSystem
    {
        public const string Win8 = "Win8";
        public const string Win7 = "Win7";
        public const string XP = "XP";
    }
}
