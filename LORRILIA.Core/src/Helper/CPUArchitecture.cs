namespace LORRILIA.Core.Helper
{
    /// <summary>
    /// Operating system bitness, numbered by default: 32-bit is 0 and 64-bit is 1.
    /// </summary>
    public enum CPUArchitecture
    {
        OS_32_Bits,
        OS_64_Bits
    }
}
