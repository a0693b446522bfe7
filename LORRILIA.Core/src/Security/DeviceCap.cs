namespace LORRILIA.Core.Security
{
    /// <summary>
    /// Values match the Win32 GDI constants of the same names; do not renumber.
    /// </summary>
    internal enum DeviceCap
    {
        LOGPIXELSX = 88, /* Logical pixels/inch in X                 */
        LOGPIXELSY = 90  /* Logical pixels/inch in Y                 */
    }
}
