/*
 * Builds a fixed tree of modules and their switchable features, then reduces it to a JSON object
 * that maps each module name to its feature names and nullable bool values. Each read of Modules
 * creates new Module and Feature objects, so values cached in Feature.Enabled last only for one
 * GetConfigurations pass and are resolved again on the next call. A feature's value comes from its
 * own Enabled getter and is forced to false whenever its parent is false. IsFeatureEnabled also
 * turns a parent off when none of its counted children is on. Features are listed parent before
 * child, so children are reported after their parent's final value is known.
 */
using LORRILIA.Core.Windows.Registry;
using Newtonsoft.Json.Linq;

using System.Collections.Generic;
using System.Linq;

namespace LORRILIA.Core.LargeEnterprise
{
    public static class Hierarchy
    {
        #region Declaration
        /// <summary>
        /// The getter rebuilds the whole graph on every access. A Feature's Parent must be in the
        /// same Module, because GetChildren searches only that module's list. Each Features list
        /// puts a parent before its children. If ShowHardwareScanAlerts were listed before
        /// ShowHardwareScan, it could be reported as true before its parent is switched off.
        /// </summary>
        private static IList<Module> Modules
        {
            get
            {
                #region Footer
                // Footer features have no Parent and no children, so each reports only its own
                // resolved value.
                var footer = new Module
                {
                    Name = "Footer",
                };
                var showWebSupport = new Feature
                {
                    Module = footer,
                    Name = "ShowWebSupport"
                };
                var showEvritraForum = new Feature
                {
                    Module = footer,
                    Name = "ShowEvritraForum"
                };
                var showWarranty = new Feature
                {
                    Module = footer,
                    Name = "ShowWarranty"
                };
                footer.Features = new List<Feature>() { showWebSupport, showEvritraForum, showWarranty };
                #endregion Footer

                #region HardwareScan
                var hardwareScan = new Module
                {
                    Name = "HardwareScan"
                };
                var showHardwareScan = new Feature
                {
                    Module = hardwareScan,
                    Name = "ShowHardwareScan"
                };
                // IgnoredByParent keeps this feature out of the parent's test for enabled
                // children. ShowHardwareScan is therefore switched off when only the alerts would
                // be on. The alerts feature then also reads false, because its parent is false.
                var showHardwareScanAlerts = new Feature
                {
                    Module = hardwareScan,
                    Name = "ShowHardwareScanAlerts",
                    Parent = showHardwareScan,
                    IgnoredByParent = true
                };
                var showManualHardwareScan = new Feature
                {
                    Module = hardwareScan,
                    Name = "ShowManualHardwareScan",
                    Parent = showHardwareScan
                };
                // DisableIfEmpty false means this feature keeps its own value even when
                // ShowScheduledHardwareScan is off. It still counts as a child of
                // ShowHardwareScan.
                var enableScheduledHardwareScan = new Feature
                {
                    Module = hardwareScan,
                    Name = "EnableScheduledHardwareScan",
                    Parent = showHardwareScan,
                    DisableIfEmpty = false
                };
                // This is a second level of nesting. It reads false whenever
                // EnableScheduledHardwareScan is false, or, through that feature's own parent
                // check, whenever ShowHardwareScan is false.
                var showScheduledHardwareScan = new Feature
                {
                    Module = hardwareScan,
                    Name = "ShowScheduledHardwareScan",
                    Parent = enableScheduledHardwareScan
                };
                hardwareScan.Features = new List<Feature>() { showHardwareScan, showHardwareScanAlerts, showManualHardwareScan, enableScheduledHardwareScan, showScheduledHardwareScan};
                #endregion HardwareScan

                #region Settings
                var settings = new Module
                {
                    Name = "Settings"
                };
                // ShowSettings has no children, so DisableIfEmpty has no effect here.
                var showSettings = new Feature
                {
                    Module = settings,
                    Name = "ShowSettings",
                    DisableIfEmpty = false
                };
                var autoUpdateApp = new Feature
                {
                    Module = settings,
                    Name = "AutoUpdateApp"
                };
                var enableLORRILIANotify = new Feature
                {
                    Module = settings,
                    Name = "EnableLORRILIANotify"
                };
                settings.Features = new List<Feature>() { showSettings, autoUpdateApp, enableLORRILIANotify };
                #endregion Settings

                #region Snapshot
                var snapshot = new Module
                {
                    Name = "Snapshot"
                };
                var showSnapshot = new Feature
                {
                    Module = snapshot,
                    Name = "ShowSnapshot"
                };
                snapshot.Features = new List<Feature>() { showSnapshot };
                #endregion Snapshot

                #region Support
                var support = new Module
                {
                    Name = "Support"
                };
                // ShowSupport is switched off when ShowSubmitServiceRequest, ShowCheckRepairStatus
                // and ShowPremiumSupport all resolve to false. A child that resolves to null still
                // counts as on.
                var showSupport = new Feature()
                {
                    Module = support,
                    Name = "ShowSupport",
                };
                var showSubmitServiceRequest = new Feature()
                {
                    Module = support,
                    Name = "ShowSubmitServiceRequest",
                    Parent = showSupport
                };
                var showCheckRepairStatus = new Feature()
                {
                    Module = support,
                    Name = "ShowCheckRepairStatus",
                    Parent = showSupport
                };
                var showPremiumSupport = new Feature()
                {
                    Module = support,
                    Name = "ShowPremiumSupport",
                    Parent = showSupport
                };
                support.Features = new List<Feature>() {showSupport, showSubmitServiceRequest, showCheckRepairStatus, showPremiumSupport };
                #endregion Support

                #region SystemMonitor
                var systemMonitor = new Module
                {
                    Name = "SystemMonitor"
                };
                // Unlike ShowSupport, this feature keeps its resolved value even when
                // ShowSystemMonitorAlerts is off.
                var showSystemMonitor = new Feature
                {
                    Module = systemMonitor,
                    Name = "ShowSystemMonitor",
                    DisableIfEmpty = false
                };
                var showSystemMonitorAlerts = new Feature
                {
                    Module = systemMonitor,
                    Name = "ShowSystemMonitorAlerts",
                    Parent = showSystemMonitor
                };
                systemMonitor.Features = new List<Feature>() { showSystemMonitor, showSystemMonitorAlerts };
                #endregion SystemMonitor

                #region SymptomBased
                var symptomBased = new Module
                {
                    Name = "SymptomBased"
                };
                var showSymptomBased = new Feature
                {
                    Module = symptomBased,
                    Name = "ShowSymptomBased"
                };
                symptomBased.Features = new List<Feature>() { showSymptomBased };
                #endregion SymptomBased

                #region CustomActions
                var customActions = new Module
                {
                    Name = "CustomActions"
                };
                // AllowUndefined false makes the getter report false instead of null when no value
                // can be resolved.
                var showCustomActions = new Feature
                {
                    Module = customActions,
                    Name = "ShowCustomActions",
                    AllowUndefined = false
                };
                customActions.Features = new List<Feature>() { showCustomActions };
                #endregion CustomActions

                // The order of this list sets the order of the module properties in the JSON built
                // by GetConfigurations.
                return new List<Module>() { footer, hardwareScan, settings, snapshot, support, systemMonitor, symptomBased, customActions };
            }
        }
        #endregion Declaration

        /// <summary>
        /// The result has the shape {"Snapshot": {"ShowSnapshot": true}, ...}. A value is null only
        /// for a feature that allows undefined and has no resolved value. JObject.Add throws on a
        /// repeated name, so module names must stay distinct.
        /// </summary>
        public static JObject GetConfigurations()
        {
            var config = new JObject();
            // Modules is read once here, so all features in one call share a single graph and its
            // cached values.
            foreach (var module in Modules)
            {
                var moduleFeatures = GetModuleFeatures(module);
                var moduleFeaturesJToken = JToken.FromObject(moduleFeatures);
                config.Add(module.Name, moduleFeaturesJToken);
            }

            return config;
        }

        #region Private methods
        /// <summary>
        /// Keys are feature names. Because the indexer assigns, a repeated name within one module
        /// keeps the last value instead of throwing.
        /// </summary>
        private static Dictionary<string, bool?> GetModuleFeatures(Module module)
        {
            var moduleFeatures = new Dictionary<string, bool?>();

            // Features are evaluated in list order. A parent's forced false is seen by children
            // evaluated later, through the parent check in Enabled.
            foreach (var feature in module.Features)
            {
                var featureEnabled = IsFeatureEnabled(feature);

                moduleFeatures[feature.Name] = featureEnabled;
            }

            return moduleFeatures;
        }

        private static List<Feature> GetChildren(Feature parent)
        {
            // Matching is by reference, so a child must point at this exact Feature instance. A
            // leaf gets an empty list.
            var children = parent.Module.Features.Where(child => child.Parent == parent).ToList();

            return children;
        }

        /// <summary>
        /// Returns true, false or null. Example: ShowHardwareScan resolves to true, while
        /// ShowManualHardwareScan and EnableScheduledHardwareScan both resolve to false.
        /// ShowHardwareScanAlerts is skipped as ignored, so no counted child is on and
        /// ShowHardwareScan is set to false.
        /// </summary>
        private static bool? IsFeatureEnabled(Feature currentFeature)
        {
            var children = GetChildren(currentFeature);
            // A DisableIfEmpty left null is treated like true, so a parent with children is
            // disabled by default when none of them is on.
            if (children.Count > 0 && (currentFeature.DisableIfEmpty == true || currentFeature.DisableIfEmpty == null))
            {
                // Recursing through IsFeatureEnabled lets a grandchild switch off a child before
                // that child is tested.
                bool emptyFeature = !children.Any(child =>
                {
                    var childIgnoredByParent = child.IgnoredByParent;
                    if (childIgnoredByParent ==  false || childIgnoredByParent == null)
                    {
                        var isChildEnabled = IsFeatureEnabled(child);
                        return isChildEnabled == true || isChildEnabled == null;
                    }
                    return false;
                });

                if (emptyFeature)
                {
                    // Assigning through the setter overwrites any cached value. From then on the
                    // getter reads false for this feature and, through the parent check, for every
                    // descendant.
                    currentFeature.Enabled = false;
                }
            }

            // When the parent is not switched off here, this is the feature's own resolved value.
            // That value is itself false if its parent is false.
            return currentFeature.Enabled;
        }
        #endregion Private methods
    }

    public class Module
    {
        public string Name;
        public List<Feature> Features;
    }

    /// <summary>
    /// A node in the feature graph; Module and Parent link it into the tree that Hierarchy builds.
    /// </summary>
    public class Feature
    {
        public string Name;
        public Module Module;
        public Feature Parent;
        /// <summary>
        /// True or null lets IsFeatureEnabled switch this feature off when no counted child is on.
        /// False turns that check off.
        /// </summary>
        public bool? DisableIfEmpty;
        /// <summary>
        /// When false, Enabled never returns null: an unresolved value is reported as false.
        /// </summary>
        public bool AllowUndefined = true;
        /// <summary>
        /// True excludes this feature from its parent's check for enabled children. Null counts the
        /// same as false.
        /// </summary>
        public bool? IgnoredByParent;
        /// <summary>
        /// Chooses how an unresolved value is obtained. The features Hierarchy builds leave it at
        /// the enum's default.
        /// </summary>
        public FeatureValidationType ValidationType;
        public delegate bool ValidationDelegate();
        /// <summary>
        /// Used only when ValidationType is METHOD. If it is null, the feature resolves to false.
        /// </summary>
        public ValidationDelegate ValidationMethod;

        #region Getters and setters
        /// <summary>
        /// Null means either not yet resolved, or resolved from the registry with null as the
        /// result. In that second case the lookup runs again on the next read.
        /// </summary>
        private bool? _enabled;
        public bool? Enabled
        {
            // The parent check runs on every read and walks the whole parent chain, because
            // Parent.Enabled applies the same rule. It can turn a cached true into false, but the
            // getter never turns a false back.
            get
            {
                // Disabled parent
                if ((Parent != null) && (Parent.Enabled != null) && (Parent.Enabled == false))
                {
                    _enabled = false;
                }

                // Undefined
                if (_enabled == null)
                {
                    // A non-null _enabled is returned unchanged, so a feature is resolved once per
                    // graph unless the registry lookup yields null.
                    switch (this.ValidationType)
                    {
                        case FeatureValidationType.REGISTRY_VALUE:
                            {
                                this._enabled = GetValueFromRegKey();;
                                break;
                            }
                        case FeatureValidationType.METHOD:
                            {
                                if (ValidationMethod != null)
                                {
                                    this._enabled = ValidationMethod.Invoke();
                                }
                                else
                                {
                                    this._enabled = false;
                                }
                                break;
                            }
                        default:
                            {
                                this._enabled = false;
                                break;
                            }

                    }
                }

                // Example: no registry value is found, so _enabled stays null. With AllowUndefined
                // true the result is null; with it false, as for ShowCustomActions, the result is
                // false.
                return AllowUndefined ? _enabled : _enabled == true;
            }
            set
            {
                _enabled = value;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Reads a bool value named after the feature from a subkey named after its module, looking
        /// first under the machine hive's policies path. Any exception there falls back to the same
        /// path in the current user hive, and failing both yields null. A value read from the
        /// machine hive without an exception is therefore used in preference to the user's.
        /// </summary>
        private bool? GetValueFromRegKey()
        {
            bool? valueFromRegKey;

            try
            {
                valueFromRegKey = GenericKey<Registry.Key>.LocalMachine.Software.Policies.Evritra.EvritraSolutionCenter.GetKeyByName(Module.Name).GetValue<bool>(Name);
            }
            catch
            {
                try
                {
                    valueFromRegKey = GenericKey<Registry.Key>.CurrentUser.Software.Policies.Evritra.EvritraSolutionCenter.GetKeyByName(Module.Name).GetValue<bool>(Name);
                }
                catch
                {
                    valueFromRegKey = null;
                }
            }
            
            return valueFromRegKey;
        }

        #endregion
    }
}
