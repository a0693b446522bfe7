/*
 * Works out which parts of the diagnostic UI an enterprise has switched on. It reads customization
 * flags from the machine policy hive or the current user's hive, optionally loads a custom menu
 * from a configured folder, and trims the resulting bit mask. GetInformation builds a
 * LargeEnterpriseInfo through ILargeEnterpriseData and then applies a battery hardware check.
 * TreatFlagHierarchy and UpdateDisabledAlerts clear each child flag of a disabled tab or alert,
 * and UpdateDisabledAlerts also copies policy marks down to the children and writes settings. The
 * instance field hasLERegistry is filled by GetInformation and read by UpdateDisabledAlerts, so
 * both must run on the same instance in that order.
 */
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Diagnostic.API;
using LORRILIA.Modules.Diagnostic.Data;
using LORRILIA.Modules.Diagnostic.Entity;
using System;
using System.Collections.Generic;

namespace LORRILIA.Modules.Diagnostic.Business
{
    /// <summary>
    /// LargeEnterprise business
    /// </summary>
    internal class LargeEnterpriseBusiness: Business<LargeEnterpriseInfo, ILargeEnterpriseData>
    {
        #region Const

        /// <summary>
        /// LE HTTP Port flag
        /// </summary>
        private const string USE_LE_PORT = "Customizations_UseLEHttpPort";

        /// <summary>
        /// UseCustomFolder flag
        /// </summary>
        private const string USE_CUSTOM_FOLDER = "Customizations_UseCustomFolder";

        /// <summary>
        /// Customizations root path
        /// </summary>
        private const string CUSTOMIZATIONS = "Customizations";

        /// <summary>
        /// CustomFolder attribute
        /// </summary>
        private const string CUSTOM_FOLDER = "CustomFolder";

        /// <summary>
        /// LEHttpPort attribute
        /// </summary>
        private const string LE_PORT = "LEHttpPort";
        #endregion

        #region Fields

        /// <summary>
        /// large enterprise data factory
        /// </summary>
        private ILargeEnterpriseData data;

        /// <summary>
        /// has large enterprise registry
        /// </summary>
        private bool hasLERegistry;

        /// <summary>
        /// Large enterprise info static instance - inner value
        /// </summary>
        private static LargeEnterpriseInfo leInfo;
        #endregion

        /// <summary>
        /// Check a flag enabled
        /// </summary>
        /// <param name="flag">Flag enumerator</param>
        /// <returns>Flag is Enabled</returns>
        public static bool IsCustomFlagEnabled(CustomFlagsEnum flag)
        {
            // Defaults to enabled and is replaced only when an info object exists, which
            // GetInformation here returns on every call that does not throw.
            bool result = true;
            // Each call builds a fresh business object with an empty culture, so the data layer
            // keeps the current UI culture. It rereads registry, custom menu and BIOS state, and
            // the result overwrites the shared static leInfo.
            leInfo = new LargeEnterpriseBusiness(string.Empty).GetInformation();
            // The hierarchy is applied before the test, so a child flag reads as disabled when its
            // parent tab is off, even if its own bit was set.
            TreatFlagHierarchy(leInfo);
            long? current = null;
            if (leInfo != null)
            {
                current = leInfo.customFlags;
                // Every bit of flag must be set. Example: customFlags 0b1011 with flag 0b0010
                // gives 0b0010 == flag, so true; flag 0b0100 gives 0, so false.
                result = (current.Value & (long)flag) == (long)flag;
            }

            return result;
        }

        #region Methods

        /// <summary>
        /// Treat Flag Hierarchy
        /// </summary>
        /// <param name="le">LE Information</param>
        public static void TreatFlagHierarchy(LargeEnterpriseInfo le)
        {
            // A null argument is ignored; otherwise le.customFlags is rewritten in place.
            if (le != null)
            {
                long current = le.customFlags;
                LargeEnterpriseBusiness leBusiness = new LargeEnterpriseBusiness(string.Empty);
                // Only the tab-to-children map is used here, and policies are left untouched,
                // unlike in UpdateDisabledAlerts.
                Dictionary<CustomFlagsEnum, List<CustomFlagsEnum>> tabsHierarchy = leBusiness.CreateTabsHierarchy();
                foreach (KeyValuePair<CustomFlagsEnum, List<CustomFlagsEnum>> tab in tabsHierarchy)
                {
                    // When a tab key is off, each flag listed under it is switched off through
                    // FlagUtil.SetFlag; children of enabled tabs keep their own bits.
                    if (!FlagUtil.IsFlagEnabled(current, (long)tab.Key))
                    {
                        foreach (CustomFlagsEnum tabItem in tab.Value)
                        {
                            FlagUtil.SetFlag(ref current, (long)tabItem, false);
                        }
                    }
                }

                // The loop works on a local copy, which is stored back only after every tab has
                // been processed.
                le.customFlags = current;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public LargeEnterpriseBusiness(string culture)
        {
            // This constructor builds its own data layer and, unlike the other constructor, does
            // not pass it to the base constructor.
            data = new LargeEnterpriseData(culture);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public LargeEnterpriseBusiness(ILargeEnterpriseData data)
            :base(data)
        {
            // The data layer is kept in a field as well as given to the base, because the methods
            // below read data directly.
            this.data = data;
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Gets Information from a Specific Data Source.
        /// </summary>
        /// <returns>LargeEnterprise Info.</returns>
        public override LargeEnterpriseInfo GetInformation()
        {
            bool isPolicy = false;
            string useCustomFolder = string.Empty;
            string path = string.Empty;

            LargeEnterpriseInfo info = new LargeEnterpriseInfo();
            if (data != null)
            {
                // ReadFlag splits the name at '_' into subkey "Customizations" and value
                // "UseCustomFolder" under the policies path. It tries the machine hive first, then
                // the current user's hive, and reports through isPolicy whether the machine hive
                // answered.
                useCustomFolder = data.ReadFlag(USE_CUSTOM_FOLDER, out isPolicy);
            }

            // The string is parsed as an integer and any nonzero value counts as true: "1" or "2"
            // enable, "0" disables. A non-numeric value makes Convert.ToInt32 throw.
            if (!string.IsNullOrEmpty(useCustomFolder) && Convert.ToBoolean(Convert.ToInt32(useCustomFolder)))
            {
                // isPolicy makes the folder path come from the same hive as the flag: machine
                // policies when true, otherwise the user's hive, which yields null if no user SID
                // is found.
                path = data.GetRegValue(isPolicy, CUSTOMIZATIONS, CUSTOM_FOLDER);
                if (!string.IsNullOrEmpty(path))
                {
                    // Returns null when the folder is missing or a file load raises
                    // FileNotFoundException; other failures while reading leave a menu with
                    // HasErrors set.
                    info.customMenu = data.GetCustomMenuInfo(path);
                }
            }

            // GetCustomFlags reads each CustomFlags name that does not contain "_SA" from the
            // registry and treats a missing value as shown. It sets hasLERegistry when any value
            // is found and adds flags found in the machine policy hive to info.policies.
            info.customFlags = data.GetCustomFlags(info, ref hasLERegistry);
            
            // The battery check takes its argument by ref, so the flags go through a local and the
            // returned value is stored back.
            long customFlags = info.customFlags;
            info.customFlags = AdditionalBatteryFlagCheck(ref customFlags);
            info.ApplicationTitle = data.GetApplicationName();

            return info;
        }

        /// <summary>
        /// Check remaining condition to hide or show battery tab
        /// </summary>
        /// <param name="customFlags">Custom Flags</param>
        public long AdditionalBatteryFlagCheck(ref long customFlags)
        {
            // One DataFactory is shared by the BIOS and battery business objects created here.
            DataFactory dataFactory = new DataFactory();

            FPSMBiosMonitorBusiness fpsmBiosmonitorBusiness = new FPSMBiosMonitorBusiness(dataFactory);
            // BIOS data is loaded before the notebook and family queries are made on the same
            // object.
            fpsmBiosmonitorBusiness.GetInformation();
            // The flags change only for a notebook in the Idea family without Energy Manager; any
            // other machine gets its input back unchanged.
            if (fpsmBiosmonitorBusiness.IsNotebook() && fpsmBiosmonitorBusiness.IsIdeaFamily())
            {
                Logger.getInstance().info("Notebook is Idea");
                BatteryMonitorBusiness batteryMonitorBusiness = new BatteryMonitorBusiness(dataFactory);
                if (!batteryMonitorBusiness.IsEnergyManagerInstalled())
                {
                    Logger.getInstance().info("Energy Manager is not installed");
                    // Bits with values 4 and 8 are switched off, both in the caller's variable
                    // through ref and in the return value.
                    FlagUtil.SetFlag(ref customFlags, 4, false);
                    FlagUtil.SetFlag(ref customFlags, 8, false);
                }
            }

            // Logged on every path, whether or not the flags changed.
            Logger.getInstance().info("Resulting CustomFlags: " + customFlags);
            return customFlags;
        }

        /// <summary>
        /// Update alerts that had the flag disabled
        /// </summary>
        /// <param name="largeEnterprise">Large Enterprise information instance</param>
        public void UpdateDisabledAlerts(LargeEnterpriseInfo largeEnterprise)
        {
            // A null argument does nothing.
            if (largeEnterprise != null)
            {
                SettingsMonitorBusiness settingsBusiness = new SettingsMonitorBusiness(new DataFactory());
                // True only when the stored settings ask for a preference update and
                // GetInformation on this same instance found at least one enterprise registry
                // value. A fresh instance has hasLERegistry false.
                bool updatePreferences = settingsBusiness.GetInformation().UpdatePreferences && this.hasLERegistry;

                // Both masks are copied to locals and written back together at the end, so the
                // argument does not change until the loops finish.
                long customFlags = largeEnterprise.customFlags;
                long policies = largeEnterprise.policies;
                Dictionary<CustomFlagsEnum, List<CustomFlagsEnum>> tabsHierarchy = CreateTabsHierarchy();
                Dictionary<CustomFlagsEnum, CustomFlagsEnum> screenAlertsHierarchy = CreateScreenAlertsHierarchy();
                CreateSettingsFlags(updatePreferences, largeEnterprise.policies);
                foreach (KeyValuePair<CustomFlagsEnum, List<CustomFlagsEnum>> tab in tabsHierarchy)
                {
                    // A tab whose own bit is off turns off every child listed for it. Example:
                    // with TAB_Protection off, SA_Firewall, SA_FirewallPerformance and the rest of
                    // its list are cleared.
                    if (!FlagUtil.IsFlagEnabled(customFlags, (long)tab.Key))
                    {
                        foreach (CustomFlagsEnum tabItem in tab.Value)
                        {
                            FlagUtil.SetFlag(ref customFlags, (long)tabItem, false);
                        }

                        // If the disabled tab came from machine policy, its children are also set
                        // in the policy mask.
                        if (FlagUtil.IsFlagEnabled(policies, (long)tab.Key))
                        {
                            foreach (CustomFlagsEnum tabItem in tab.Value)
                            {
                                FlagUtil.SetFlag(ref policies, (long)tabItem, true);
                            }
                        }
                    }
                }

                // Runs after the tab pass, so an alert cleared because its tab was off also clears
                // its paired flag. Example: SA_Backup off clears SA_BackupPerformance and, if
                // SA_Backup is in policies, sets SA_BackupPerformance there.
                foreach (KeyValuePair<CustomFlagsEnum, CustomFlagsEnum> screenAlert in screenAlertsHierarchy)
                {
                    if (!FlagUtil.IsFlagEnabled(customFlags, (long)screenAlert.Key))
                    {
                        FlagUtil.SetFlag(ref customFlags, (long)screenAlert.Value, false);
                        if (FlagUtil.IsFlagEnabled(policies, (long)screenAlert.Key))
                        {
                            FlagUtil.SetFlag(ref policies, (long)screenAlert.Value, true);
                        }
                    }
                }

                // When the product redirect tool is off, StatusBusiness.Delete is called.
                if (!FlagUtil.IsFlagEnabled(customFlags, (long)CustomFlagsEnum.TOOLS_ProductRedirect))
                {
                    StatusBusiness business = new StatusBusiness();
                    business.Delete();
                }

                if (hasLERegistry)
                {
                    // After enterprise registry values have been applied, the UpdatePreferences
                    // setting is reset to "0".
                    settingsBusiness.SetSettingsValue("UpdatePreferences", "0");
                }
                
                largeEnterprise.customFlags = customFlags;
                largeEnterprise.policies = policies;
            }
        }

        /// <summary>
        /// Configure hierarchy between tabs, the main Tab is the key
        /// </summary>
        /// <returns>Configured hierarchy</returns>
        public Dictionary<CustomFlagsEnum, List<CustomFlagsEnum>> CreateTabsHierarchy()
        {
            // A new dictionary is built on each call, so callers may change it freely; the four
            // tab keys are distinct, as Dictionary.Add requires.
            Dictionary<CustomFlagsEnum, List<CustomFlagsEnum>> tabsHierarchy = new Dictionary<CustomFlagsEnum, List<CustomFlagsEnum>>();

            #region Status

            List<CustomFlagsEnum> statusList = new List<CustomFlagsEnum>();
            statusList.Add(CustomFlagsEnum.SA_HardDisk);
            statusList.Add(CustomFlagsEnum.SA_HDFreeSpace);
            statusList.Add(CustomFlagsEnum.SA_Memory);
            statusList.Add(CustomFlagsEnum.SA_MemoryPerformance);
            statusList.Add(CustomFlagsEnum.SA_Backup);
            statusList.Add(CustomFlagsEnum.SA_BackupPerformance);
            statusList.Add(CustomFlagsEnum.SA_RecoveryMedia);
            statusList.Add(CustomFlagsEnum.SA_RecoveryMediaPerformance);
            statusList.Add(CustomFlagsEnum.SA_SoftwareUpdate);
            statusList.Add(CustomFlagsEnum.SA_SoftwareUpdatePerformance);
            statusList.Add(CustomFlagsEnum.SA_BatteryStatus);
            statusList.Add(CustomFlagsEnum.SA_BatteryPerformance);
            statusList.Add(CustomFlagsEnum.SA_HardwareScan);
            statusList.Add(CustomFlagsEnum.SA_EnergyStarStatus);
            // Status children include each status alert and its performance partner, so a disabled
            // tab clears both without relying on the alert pass.
            tabsHierarchy.Add(CustomFlagsEnum.TAB_Status, statusList);
            #endregion

            #region Protection

            List<CustomFlagsEnum> protectionList = new List<CustomFlagsEnum>();
            protectionList.Add(CustomFlagsEnum.SA_VirusProtection);
            protectionList.Add(CustomFlagsEnum.SA_VirusProtectionPerformance);
            protectionList.Add(CustomFlagsEnum.SA_VirusProtectionStatus);
            protectionList.Add(CustomFlagsEnum.SA_Firewall);
            protectionList.Add(CustomFlagsEnum.SA_FirewallPerformance);
            protectionList.Add(CustomFlagsEnum.SA_FirewallStatus);
            protectionList.Add(CustomFlagsEnum.SA_SecurityStatus);
            tabsHierarchy.Add(CustomFlagsEnum.TAB_Protection, protectionList);
            #endregion

            #region Problem Solving

            List<CustomFlagsEnum> problemSolvingList = new List<CustomFlagsEnum>();
            problemSolvingList.Add(CustomFlagsEnum.SA_Diagnostic);
            problemSolvingList.Add(CustomFlagsEnum.SA_DiagnosticPerformance);
            problemSolvingList.Add(CustomFlagsEnum.SA_DeviceManager);
            problemSolvingList.Add(CustomFlagsEnum.SA_DeviceManagerPerformance);
            problemSolvingList.Add(CustomFlagsEnum.SA_SystemRestore);
            problemSolvingList.Add(CustomFlagsEnum.SA_SystemRestorePerformance);
            problemSolvingList.Add(CustomFlagsEnum.SA_DiagnosticStatus);
            problemSolvingList.Add(CustomFlagsEnum.SA_SystemMonitor);
            problemSolvingList.Add(CustomFlagsEnum.SA_SystemMonitorPerformance);
            tabsHierarchy.Add(CustomFlagsEnum.TAB_ProblemSolving, problemSolvingList);
            #endregion

            #region Tools
            List<CustomFlagsEnum> toolsList = new List<CustomFlagsEnum>();
            // The Tools tab also governs tool flags such as warranty notification, system
            // information, recovery, support and feedback. TOOLS_ProductRedirect is not listed, so
            // it is checked separately in UpdateDisabledAlerts.
            toolsList.Add(CustomFlagsEnum.TOOLS_ShowWarrantyNotification);
            toolsList.Add(CustomFlagsEnum.SA_Warranty);
            toolsList.Add(CustomFlagsEnum.SA_WarrantyPerformance);
            toolsList.Add(CustomFlagsEnum.TOOLS_SystemInformation);
            toolsList.Add(CustomFlagsEnum.SA_ProductRegistration);
            toolsList.Add(CustomFlagsEnum.SA_ProductRegistrationPerformance);
            toolsList.Add(CustomFlagsEnum.TOOLS_Recovery);
            toolsList.Add(CustomFlagsEnum.TOOLS_Support);
            toolsList.Add(CustomFlagsEnum.TOOLS_Feedback);
            tabsHierarchy.Add(CustomFlagsEnum.TAB_Tools, toolsList);
            #endregion

            return tabsHierarchy;
        }

        /// <summary>
        /// Configure hierarchy between alerts and screen flags
        /// </summary>
        /// <returns>Configured hierarchy</returns>
        public Dictionary<CustomFlagsEnum, CustomFlagsEnum> CreateScreenAlertsHierarchy()
        {
            // Maps each of the 14 alerts to the one flag switched off with it. The partner is its
            // Performance variant, except for SA_HardDisk, which pairs with SA_HDFreeSpace.
            Dictionary<CustomFlagsEnum, CustomFlagsEnum> screenAlertsHierarchy = new Dictionary<CustomFlagsEnum, CustomFlagsEnum>()
            {
                 { CustomFlagsEnum.SA_HardDisk, CustomFlagsEnum.SA_HDFreeSpace },
                 { CustomFlagsEnum.SA_Memory, CustomFlagsEnum.SA_MemoryPerformance },
                 { CustomFlagsEnum.SA_Backup, CustomFlagsEnum.SA_BackupPerformance },
                 { CustomFlagsEnum.SA_RecoveryMedia, CustomFlagsEnum.SA_RecoveryMediaPerformance },
                 { CustomFlagsEnum.SA_SoftwareUpdate, CustomFlagsEnum.SA_SoftwareUpdatePerformance },
                 { CustomFlagsEnum.SA_BatteryStatus, CustomFlagsEnum.SA_BatteryPerformance },
                 { CustomFlagsEnum.SA_VirusProtection, CustomFlagsEnum.SA_VirusProtectionPerformance },
                 { CustomFlagsEnum.SA_Firewall, CustomFlagsEnum.SA_FirewallPerformance },
                 { CustomFlagsEnum.SA_Diagnostic, CustomFlagsEnum.SA_DiagnosticPerformance },
                 { CustomFlagsEnum.SA_DeviceManager, CustomFlagsEnum.SA_DeviceManagerPerformance },
                 { CustomFlagsEnum.SA_SystemRestore, CustomFlagsEnum.SA_SystemRestorePerformance },
                 { CustomFlagsEnum.SA_SystemMonitor, CustomFlagsEnum.SA_SystemMonitorPerformance },
                 { CustomFlagsEnum.SA_Warranty, CustomFlagsEnum.SA_WarrantyPerformance },
                 { CustomFlagsEnum.SA_ProductRegistration, CustomFlagsEnum.SA_ProductRegistrationPerformance }
            };

            return screenAlertsHierarchy;
        }

        /// <summary>
        /// Creage a list of settings flags in order to update the policy
        /// </summary>
        /// <param name="updatePreferences">Update Preferences flag</param>
        /// <param name="policies">policies</param>
        /// <returns>List of CustomFlagsEnum -> settings policy</returns>
        public List<CustomFlagsEnum> CreateSettingsFlags(bool updatePreferences, long policies)
        {
            List<CustomFlagsEnum> settingsFlags = new List<CustomFlagsEnum>();
            return settingsFlags;
        }

        public void UpdateKeyOnSettings(CustomFlagsEnum flag, long flags, SettingsMonitorBusiness settingsBusiness)
        {
            // GetSettingsKey may return several setting names joined with '|', and each one is
            // written with the same value.
            string settingsKeynames = GetSettingsKey(flag);
            // The flag's bit in flags decides the value: "1" when set, "0" otherwise.
            string settingsKeyValue = (FlagUtil.IsFlagEnabled(flags, (long)flag)) ? "1" : "0";
            
            // Example: SA_SoftwareUpdatePerformance yields two names, so two settings are written.
            // A flag with no mapping gives an empty key, which Split turns into a single empty
            // name.
            string[] configTypes = settingsKeynames.Split('|');
            foreach (string configType in configTypes)
            {
                settingsBusiness.SetSettingsValue(configType, settingsKeyValue);
            }
        }

        /// <summary>
        /// Gets settings key accord to the flag 
        /// </summary>
        /// <param name="flag">flag</param>
        /// <returns></returns>
        public string GetSettingsKey(CustomFlagsEnum flag)
        {
            // Flags without a case, such as SA_SystemRestorePerformance or any alert key, return
            // the empty string.
            string settingsKeyName = string.Empty;
            switch(flag)
            {
                case CustomFlagsEnum.SA_HDFreeSpace:
                    settingsKeyName = "AlertHDFreeSpace";
                    break;

                case CustomFlagsEnum.SA_MemoryPerformance:
                    settingsKeyName = "AlertMemoryPerformance";
                    break;

                case CustomFlagsEnum.SA_BackupPerformance:
                    settingsKeyName = "AlertBackupPerformance";
                    break;

                case CustomFlagsEnum.SA_RecoveryMediaPerformance:
                    settingsKeyName = "AlertRecoveryMediaPerformance";
                    break;

                case CustomFlagsEnum.SA_SoftwareUpdatePerformance:
                    // Two setting names joined by '|', which UpdateKeyOnSettings splits apart.
                    settingsKeyName = "AlertSoftwareUpdatePerformance_WU|AlertSoftwareUpdatePerformance_TVSU";
                    break;

                case CustomFlagsEnum.SA_BatteryPerformance:
                    settingsKeyName = "AlertBatteryPerformance";
                    break;

                case CustomFlagsEnum.SA_VirusProtectionPerformance:
                    settingsKeyName = "AlertVirusProtectionPerformance";
                    break;

                case CustomFlagsEnum.SA_FirewallPerformance:
                    settingsKeyName = "AlertFirewallPerformance";
                    break;

                case CustomFlagsEnum.SA_DiagnosticPerformance:
                    settingsKeyName = "AlertDiagnosticPerformance";
                    break;

                case CustomFlagsEnum.SA_SystemMonitorPerformance:
                    settingsKeyName = "AlertSystemMonitorPerformance";
                    break;

                case CustomFlagsEnum.SA_DeviceManagerPerformance:
                    settingsKeyName = "AlertDeviceManager";
                    break;

                case CustomFlagsEnum.SA_WarrantyPerformance:
                    settingsKeyName = "AlertWarrantyPerformance";
                    break;

                case CustomFlagsEnum.SA_ProductRegistrationPerformance:
                    settingsKeyName = "AlertProductRegistrationPerformance";
                    break;
            }

            return settingsKeyName;
        }

        /// <summary>
        /// Getting LE HTTP Port Flag 
        /// </summary>
        /// <returns>Large enterprise HTTP Port value</returns>
        public string GetLEHttpPort()
        {
            bool isPolicy = false;
            // "0" is returned when data is null, when the flag is missing or zero, or when the
            // port value is missing or empty.
            string isHttpPortEnabled = "0";
            string HttpPortValue = isHttpPortEnabled;

            if (data != null)
            {
                // Same lookup as for UseCustomFolder: subkey "Customizations", value
                // "UseLEHttpPort", machine hive before user hive.
                isHttpPortEnabled = data.ReadFlag(USE_LE_PORT, out isPolicy);
                if (!string.IsNullOrEmpty(isHttpPortEnabled) && Convert.ToBoolean(Convert.ToInt32(isHttpPortEnabled)))
                {
                    // The port string is returned as stored, with no numeric check. Example: flag
                    // "1" and LEHttpPort "8080" return "8080"; flag "0" returns "0" without
                    // reading the port.
                    HttpPortValue = data.GetRegValue(isPolicy, CUSTOMIZATIONS, LE_PORT);
                    if (string.IsNullOrEmpty(HttpPortValue))
                    {
                        HttpPortValue = "0";
                    }
                }
            }

            return HttpPortValue;
        }
        #endregion
    }
}
