namespace LORRILIA.Core.Helper
{
    /// <summary>
    /// Alert severity levels, held as exact strings: none, critical or non-critical.
    /// </summary>
    public static class AlertType
    {
        public const string NONE = "None";
        public const string CRITICAL = "Critical";
        public const string NON_CRITICAL = "NonCritical";
    }
}
