namespace LORRILIA.Core.LargeEnterprise
{
    /// <summary>
    /// Shows whether a feature is validated through a registry value or through a method.
    /// </summary>
    public enum FeatureValidationType
    {
        REGISTRY_VALUE,
        METHOD
    }
}
