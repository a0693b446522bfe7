/*
 * Reads branding customizations (normal and high-contrast logos and the application title) from
 * policy settings in the registry, checking the machine-wide hive before the per-user hive. Each
 * getter repeats the same two-level fallback, so a value under the local machine wins over one
 * under the current user. Callers receive an empty string instead of an exception when both reads
 * fail.
 */
namespace LORRILIA.Core.LargeEnterprise
{
    using LORRILIA.Core.Windows.Registry;

    public class RegistryHelper
    {
        /// <summary>
        /// Only an exception moves the lookup to the current-user hive. If the machine-wide read
        /// returns without throwing, its result is returned even when the user hive holds a
        /// different value.
        /// </summary>
        public static string GetApplicationLogoNormal()
        {
            try
            {
                return GenericKey<Registry.Key>.LocalMachine.Software.Policies.Evritra.EvritraSolutionCenter.Customizations.ApplicationLogoNormal;
            }
            catch
            {
                try
                {
                    return GenericKey<Registry.Key>.CurrentUser.Software.Policies.Evritra.EvritraSolutionCenter.Customizations.ApplicationLogoNormal;
                }
                catch
                {
                    // An empty string signals that neither hive could be read, so callers can
                    // treat it as no customization.
                    return string.Empty;
                }
            }
        }

        public static string GetApplicationLogoHighContrastWhite()
        {
            try
            {
                return GenericKey<Registry.Key>.LocalMachine.Software.Policies.Evritra.EvritraSolutionCenter.Customizations.ApplicationLogoHighContrastWhite;
            }
            catch
            {
                try
                {
                    return GenericKey<Registry.Key>.CurrentUser.Software.Policies.Evritra.EvritraSolutionCenter.Customizations.ApplicationLogoHighContrastWhite;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public static string GetApplicationLogoHighContrastBlack()
        {
            try
            {
                return GenericKey<Registry.Key>.LocalMachine.Software.Policies.Evritra.EvritraSolutionCenter.Customizations.ApplicationLogoHighContrastBlack;
            }
            catch
            {
                try
                {
                    return GenericKey<Registry.Key>.CurrentUser.Software.Policies.Evritra.EvritraSolutionCenter.Customizations.ApplicationLogoHighContrastBlack;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// Same fallback order as the logo getters: machine policy first, then user policy, then an
        /// empty string.
        /// </summary>
        public static string GetApplicationTitle()
        {
            try
            {
                return GenericKey<Registry.Key>.LocalMachine.Software.Policies.Evritra.EvritraSolutionCenter.Customizations.ApplicationTitle;
            }
            catch
            {
                try
                {
                    return GenericKey<Registry.Key>.CurrentUser.Software.Policies.Evritra.EvritraSolutionCenter.Customizations.ApplicationTitle;
                }
                catch
                {
                    return string.Empty;
                }
            }
        }
    }
}
