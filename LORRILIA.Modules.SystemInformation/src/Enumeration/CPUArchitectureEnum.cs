/*
 * Two OS bitness values, 32-bit at 0 and 64-bit at 1.
 */
namespace LORRILIA.Modules.SystemInformation.Enumeration
{
    enum CPUArchitectureEnum
    {
        OS_32_Bits,
        OS_64_Bits,
    }
}
