namespace LORRILIA.Core.Security
{
    /// <summary>
    /// Geographic classes with explicit numbers, which stay fixed wherever they are cast to
    /// integers.
    /// </summary>
    internal enum GeoClass
    {
        Nation = 16,
        Region = 14
    }
}
