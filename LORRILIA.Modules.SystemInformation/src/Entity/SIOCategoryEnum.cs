namespace LORRILIA.Modules.SystemInformation.Entity
{
    public enum SIOCategoryEnum
    {
        NONE = -1,
        BIOS,
        FANS,
        FPIO,
        POWER_SUPPLY,
        SYSTEM,
        SYSTEM_VOLTAGE,
        THERMALS
    }
}
