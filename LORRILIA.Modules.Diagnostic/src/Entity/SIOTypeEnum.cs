/*
 * Severity of SIO events. NONE is -1, then INFORMATIONAL is 0, WARNING 1, ERROR 2 and
 * CATASTROPHIC_ERROR 3.
 */
namespace LORRILIA.Modules.Diagnostic.Entity
{
    public enum SIOTypeEnum
    {
        NONE = -1,
        INFORMATIONAL,
        WARNING,
        ERROR,
        CATASTROPHIC_ERROR
    }
}
