namespace LORRILIA.Core.Validation
{
    /// <summary>
    /// Possible states for a policy entry in the registry.
    /// </summary>
    public enum PolicyState
    {
        /// <summary>
        /// Default for the policy state was set to ENABLED.
        /// </summary>
        Enabled = 0,

        /// <summary>
        /// Default for the policy state was set to Disabled.
        /// </summary>
        Disabled,
        /// <summary>
        /// Takes the implicit value 2; Enabled (0) is also the default value.
        /// </summary>
        Undefined,
    }
}
