/*
 * Names the policy registry subkeys and values the application reads, and provides Key, a typed
 * registry key that moves to those subkeys and reads those values. Each navigation property
 * creates a new GenericKey<Key> helper and asks it for a child of the current key. Paths are built
 * by chaining, as Feature does with GetKeyByName(Module.Name) to reach one module's subkey. Value
 * properties read from whichever key they are called on, so the caller must first move to the
 * subkey that holds them.
 */
using LORRILIA.Core.Windows.Registry;

namespace LORRILIA.Core.LargeEnterprise
{
    /// <summary>
    /// A sealed holder of names; the nested Key is referred to elsewhere as Registry.Key.
    /// </summary>
    public sealed class Registry
    {
        #region Subkeys

        public const string SUBKEY_POLICIES = "Policies";
        public const string SUBKEY_CUSTOMIZATIONS = "Customizations";
        public const string SUBKEY_CUSTOM_ACTIONS = "CustomActions";

        #endregion Subkeys

        #region Customization values
        public const string REG_VALUE_APPLICATION_TITLE = "ApplicationTitle";
        public const string REG_VALUE_APPLICATION_LOGO_NORMAL = "ApplicationLogoNormal";
        public const string REG_VALUE_APPLICATION_LOGO_HIGH_CONTRAST_WHITE = "ApplicationLogoHighContrastWhite";
        public const string REG_VALUE_APPLICATION_LOGO_HIGH_CONTRAST_BLACK = "ApplicationLogoHighContrastBlack";
        public const string REG_VALUE_SHOW_CUSTOM_ACTIONS = "ShowCustomActions";
        #endregion Customization values

        /// <summary>
        /// Key passes itself as GenericKey's type argument, so NewSubKey yields Key instances whose
        /// navigation properties can be chained.
        /// </summary>
        public sealed class Key : GenericKey<Key>
        {
            #region Registry keys
            public Key Policies
            {
                get
                {
                    // A new helper is built on each access. The returned subkey is a child of this
                    // key, which is passed as the parent, not of the helper.
                    return new LORRILIA.Core.Windows.Registry.GenericKey<LORRILIA.Core.LargeEnterprise.Registry.Key>().NewSubKey(SUBKEY_POLICIES, this);
                }
            }

            public Key Customizations
            {
                get
                {
                    return new LORRILIA.Core.Windows.Registry.GenericKey<LORRILIA.Core.LargeEnterprise.Registry.Key>().NewSubKey(SUBKEY_CUSTOMIZATIONS, this);
                }
            }

            public Key CustomActions
            {
                get
                {
                    return new LORRILIA.Core.Windows.Registry.GenericKey<LORRILIA.Core.LargeEnterprise.Registry.Key>().NewSubKey(SUBKEY_CUSTOM_ACTIONS, this);
                }
            }
            #endregion Registry keys

            #region Registry value properties
            #region Customization
            public string ApplicationTitle
            {
                get
                {
                    // Returns whatever GetValue<string> yields for this value name on this key, so
                    // the result depends on which subkey the property is called on.
                    return GetValue<string>(REG_VALUE_APPLICATION_TITLE);
                }
            }

            public string ApplicationLogoNormal
            {
                get
                {
                    return GetValue<string>(REG_VALUE_APPLICATION_LOGO_NORMAL);
                }
            }

            public string ApplicationLogoHighContrastWhite
            {
                get
                {
                    return GetValue<string>(REG_VALUE_APPLICATION_LOGO_HIGH_CONTRAST_WHITE);
                }
            }

            public string ApplicationLogoHighContrastBlack
            {
                get
                {
                    return GetValue<string>(REG_VALUE_APPLICATION_LOGO_HIGH_CONTRAST_BLACK);
                }
            }
            #endregion Customization
            /// <summary>
            /// Typed as bool, unlike the customization strings. The conversion, and the result for
            /// a missing value, come from GetValue&lt;bool&gt;.
            /// </summary>
            public bool ShowCustomActions
            {
                get
                {
                    return GetValue<bool>(REG_VALUE_SHOW_CUSTOM_ACTIONS);
                }
            }
            #endregion Registry value properties

            /// <summary>
            /// Feature.GetValueFromRegKey calls this with a module name, so each module's feature
            /// values live in a subkey named after that module. Any name is accepted here without
            /// checking.
            /// </summary>
            public Key GetKeyByName(string name)
            {
                return new LORRILIA.Core.Windows.Registry.GenericKey<LORRILIA.Core.LargeEnterprise.Registry.Key>().NewSubKey(name, this);
            }
        }
    }
}
