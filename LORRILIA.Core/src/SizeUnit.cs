namespace LORRILIA.Core
{
    /// <summary>
    /// Binary byte sizes, each 1024 times the one before; long holds large products such as 5 * GB
    /// = 5368709120.
    /// </summary>
    public static class SizeUnit
    {
        public const long KB = 1024;
        public const long MB = 1048576;
        public const long GB = 1073741824;
        public const long TB = 1099511627776;
    }
}
