namespace LORRILIA.Core.Helper
{
    /// <summary>
    /// Chassis strings; NOTEBOOK's stored value is "Portable", so compare against the value, not
    /// the name.
    /// </summary>
    public static class ChassisType
    {
        public const string DESKTOP = "Desktop";
        public const string NOTEBOOK = "Portable";
        public const string OLD_EVRITRA = "OldEvritra";
    }
}
