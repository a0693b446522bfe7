namespace LORRILIA.Modules.SystemInformation.Entity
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
