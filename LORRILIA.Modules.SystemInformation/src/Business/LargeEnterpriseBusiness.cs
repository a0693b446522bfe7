/*
 * Reads large-enterprise customization settings through an ILargeEnterpriseData store and builds a
 * LargeEnterpriseInfo holding a custom menu, a custom-flags bitmask and an application title.
 * GetInformation reads the custom-folder switch and path, then the flags, then clears the battery
 * flags on Idea notebooks that lack Energy Manager. Two fixed hierarchies map parent flags to
 * child flags, so turning off a parent turns off its children; TreatFlagHierarchy applies the tab
 * hierarchy, and UpdateDisabledAlerts applies both hierarchies and also copies parent policy bits
 * onto the children. The hasLERegistry field is filled by GetInformation and read later by
 * UpdateDisabledAlerts, so GetInformation must run first on the same instance.
 */
using System;
using System.Collections.Generic;
using LORRILIA.Modules.SystemInformation.Data;
using LORRILIA.Modules.SystemInformation.Entity;
using LORRILIA.Modules.SystemInformation.Enumeration;
using LORRILIA.Core;


namespace LORRILIA.Modules.SystemInformation.Business
{
    /// <summary>
    /// Business object for the large-enterprise customization data, built on the generic Business
    /// base with LargeEnterpriseInfo as its result type.
    /// </summary>
    class LargeEnterpriseBusiness : Business<LargeEnterpriseInfo, ILargeEnterpriseData>
    {
        /// <summary>
        /// Names of the on/off switches passed to ReadFlag; the custom folder and the HTTP port are
        /// only looked up when their switch reads as a nonzero integer.
        /// </summary>
        private const string USE_LE_PORT = "Customizations_UseLEHttpPort";
        private const string USE_CUSTOM_FOLDER = "Customizations_UseCustomFolder";
        /// <summary>
        /// Subkey and value names passed to GetRegValue once the matching switch is on.
        /// </summary>
        private const string CUSTOMIZATIONS = "Customizations";
        private const string CUSTOM_FOLDER = "CustomFolder";
        private const string LE_PORT = "LEHttpPort";

        ILargeEnterpriseData data;
        /// <summary>
        /// Set through the ref argument of GetCustomFlags inside GetInformation, and false until
        /// then; UpdateDisabledAlerts uses it both to allow alerts and to reset UpdatePreferences.
        /// </summary>
        private bool hasLERegistry;

        /// <summary>
        /// Shared by all callers and overwritten on every IsCustomFlagEnabled call; it holds the
        /// info from the most recent check, with the tab hierarchy already applied.
        /// </summary>
        private static LargeEnterpriseInfo leInfo;

        /// <summary>
        /// Each call builds a new instance with an empty culture and runs the full GetInformation,
        /// including the BIOS and battery lookups, so repeated checks repeat all that work. The
        /// default of true is returned only if the info is null.
        /// </summary>
        public static bool IsCustomFlagEnabled(CustomFlagsEnum flag)
        {
            bool ret = true;
            LargeEnterpriseBusiness leBusiness = new LargeEnterpriseBusiness("");

            leInfo = leBusiness.GetInformation();
            // The hierarchy is applied before the test, so a child flag under a disabled tab
            // reports false even when its own bit is set.
            TreatFlagHierarchy(leInfo);

            long? i = null;
            if (leInfo != null)
            {
                i = leInfo.customFlags;
                // Every bit of the requested flag must be set: with flag 0x6 and stored flags 0x4,
                // 0x4 & 0x6 is 0x4, which is not 0x6, so the result is false.
                ret = ((i & (long)flag) == (long)flag);
            }
            return ret;
        }

        /// <summary>
        /// Works on a local copy of the bitmask and writes it back at the end; a null argument does
        /// nothing. A temporary instance is created only to get the tab dictionary.
        /// </summary>
        public static void  TreatFlagHierarchy(LargeEnterpriseInfo le)
        {
            if (le != null)
            {
                long flags = le.customFlags;
                LargeEnterpriseBusiness leBusiness = new LargeEnterpriseBusiness("");
                Dictionary<CustomFlagsEnum, List<CustomFlagsEnum>> tabsHierarchy = leBusiness.CreateTabsHierarchy();

                foreach (KeyValuePair<CustomFlagsEnum, List<CustomFlagsEnum>> tabHierarchy in tabsHierarchy)
                {
                    // When a tab bit is off, every child listed for that tab is cleared. For
                    // example, if System_ShowSystem is off, all fourteen System children are
                    // cleared whatever their own bits say.
                    if (!FlagUtil.IsFlagEnabled(flags, (long)tabHierarchy.Key))
                    {
                        foreach (CustomFlagsEnum subFlag in tabHierarchy.Value)
                        {
                            FlagUtil.SetFlag(ref flags, (long)subFlag, false);
                        }
                    }
                }

                le.customFlags = flags;
            }
        }

        public LargeEnterpriseBusiness(string culture)
        {

            // The same new data object is stored both in the inherited bs field and in the local
            // data field.
            this.bs = this.data = new LargeEnterpriseData(culture);
        }

        public LargeEnterpriseBusiness(ILargeEnterpriseData data)
            : base(data)
        {
            // The injected store goes to the base constructor and is also kept here for the
            // methods of this class.
            this.data = data;
        }

        public override LargeEnterpriseInfo GetInformation()
        {

            bool isPolicy = false;
            string customFolderPath = string.Empty;
            string useCustomsFolder = string.Empty;

            LargeEnterpriseInfo largeEnterpriseInfo = new LargeEnterpriseInfo();

            // When data is null, useCustomsFolder stays empty, so the custom-menu block below is
            // skipped.
            if (data != null)
            {
                useCustomsFolder = data.ReadFlag(USE_CUSTOM_FOLDER, out isPolicy);
                
            }
            // The stored text is parsed as an integer and then as a boolean: "1" or "5" is true
            // and "0" is false, while non-numeric text such as "true" makes Convert.ToInt32 throw
            // a FormatException.
            if(!string.IsNullOrEmpty(useCustomsFolder) && Convert.ToBoolean(Convert.ToInt32(useCustomsFolder)))
            {   
                
                // The isPolicy value returned by ReadFlag is passed on with the subkey and value
                // names.
                customFolderPath = data.GetRegValue(isPolicy, CUSTOMIZATIONS, CUSTOM_FOLDER);

                if (!string.IsNullOrEmpty(customFolderPath))
                {
                    // If the path is empty, customMenu keeps its default value.
                    largeEnterpriseInfo.customMenu = data.GetCustomMenuInfo(customFolderPath);
                }
            }

            // GetCustomFlags receives the partly filled info and also updates hasLERegistry
            // through its ref argument.
            largeEnterpriseInfo.customFlags = data.GetCustomFlags(largeEnterpriseInfo, ref hasLERegistry);
            long flagsBeforeBattery = largeEnterpriseInfo.customFlags;
            // The battery check changes the copy through ref and returns it; the info field is
            // updated only by this assignment of the return value.
            largeEnterpriseInfo.customFlags = AdditionalBatteryFlagCheck(ref flagsBeforeBattery);
          
            largeEnterpriseInfo.ApplicationTitle = data.GetApplicationName();

            return largeEnterpriseInfo;
        }

        /// <summary>
        /// Clears the battery flags if Energy Manager is not installed and the machine is an Idea notebook.
        /// </summary>
        /// <param name="customFlags"></param>
        /// <returns></returns>
        public long AdditionalBatteryFlagCheck(ref long customFlags)
        {
            // The BIOS information is loaded before the notebook and Idea-family checks are made,
            // and a battery check happens only when both checks are true. Example: a non-Idea
            // notebook with the battery bits set gets them back unchanged.
            DataFactory factory            = new DataFactory();
            FPSMBiosMonitorBusiness biosBus = new FPSMBiosMonitorBusiness(factory);
            biosBus.GetInformation();
            bool ideaNotebook               =  biosBus.IsNotebook() && biosBus.IsIdeaFamily();

            if (ideaNotebook)
            {
                Logger.getInstance().info("Notebook is Idea");
                BatteryMonitorBusiness batteryBusiness = new BatteryMonitorBusiness(factory);
                bool isEnergyManagerInstalled = batteryBusiness.IsEnergyManagerInstalled();

                if (!isEnergyManagerInstalled)
                {
                    Logger.getInstance().info("Energy Manager is not installed");
                    // Both the battery panel bit and its alert bit are cleared. Because the
                    // parameter is ref, the caller's variable changes too, and the return value is
                    // that same updated value.
                    FlagUtil.SetFlag(ref customFlags, (long)CustomFlagsEnum.System_ShowBattery, false);
                    FlagUtil.SetFlag(ref customFlags, (long)CustomFlagsEnum.System_ShowBatteryAlert_SA, false);
                }
            }
            // The final mask is logged on every path, whether or not it changed.
            Logger.getInstance().info("Resulting CustomFlags: " + customFlags);
            return customFlags;
        }

        /// <summary>
        /// Used to update disabled alerts
        /// </summary>
        /// <param name="largeEnterprise"></param>
        public void UpdateDisabledAlerts(LargeEnterpriseInfo largeEnterprise)
        {
            // A null argument leaves everything untouched; otherwise both masks are copied to
            // locals and written back only at the end.
            if (largeEnterprise != null)
            {

                SettingsMonitorBusiness settingsMonitorBusiness = new SettingsMonitorBusiness(new DataFactory());
                
                // Alerts are allowed only when the UpdatePreferences setting is true and a prior
                // GetInformation on this instance found LE registry data.
                bool allowAlerts    = settingsMonitorBusiness.GetInformation().UpdatePreferences && hasLERegistry;
                long customFlags    = largeEnterprise.customFlags;
                long policies       = largeEnterprise.policies;

                Dictionary<CustomFlagsEnum, List<CustomFlagsEnum>> tabsHierarchy                = CreateTabsHierarchy();
                Dictionary<CustomFlagsEnum, CustomFlagsEnum> screenAlertsHierarchy              = CreateScreenAlertsHierarchy();
                CreateSettingsFlags(allowAlerts, largeEnterprise.policies);

                // For each tab that is off in customFlags, all its children are cleared there; if
                // the tab bit is also set in policies, all its children are set in policies.
                // Example: System_ShowSecurity off and set in policies turns the seven Security
                // children off in customFlags and on in policies.
                foreach (KeyValuePair<CustomFlagsEnum, List<CustomFlagsEnum>> tabHierarchy in tabsHierarchy)
                {
                    if (!FlagUtil.IsFlagEnabled(customFlags, (long)tabHierarchy.Key))
                    {
                        foreach (CustomFlagsEnum subFlag in tabHierarchy.Value)
                        {
                            FlagUtil.SetFlag(ref customFlags, (long)subFlag, false);
                        }

                        if (FlagUtil.IsFlagEnabled(policies, (long)tabHierarchy.Key))
                        {
                            foreach (CustomFlagsEnum subFlag in tabHierarchy.Value)
                            {
                                FlagUtil.SetFlag(ref policies, (long)subFlag, true);
                            }
                        }
                    }
                }

                // This runs after the tab loop, so it sees any children the tab loop cleared.
                // Example: System_ShowMemory off while System_ShowSystem is on still clears
                // System_ShowMemoryAlert_SA, and sets that alert in policies if ShowMemory's
                // policy bit is set.
                foreach (KeyValuePair<CustomFlagsEnum, CustomFlagsEnum> screenAlertHierarchy in screenAlertsHierarchy)
                {
                    if (!FlagUtil.IsFlagEnabled(customFlags, (long)screenAlertHierarchy.Key))
                    {
                        FlagUtil.SetFlag(ref customFlags, (long)screenAlertHierarchy.Value, false);

                        if (FlagUtil.IsFlagEnabled(policies, (long)screenAlertHierarchy.Key))
                        {
                            FlagUtil.SetFlag(ref policies, (long)screenAlertHierarchy.Value, true);
                        }
                    }
                }

                #region UI Flags that depend on the Settings Monitor
                // The fingerprint bit may be off on its own or because the Security tab cleared it
                // above; in either case the stored status is deleted.
                if (!FlagUtil.IsFlagEnabled(customFlags, (long)CustomFlagsEnum.Security_ShowFingerprint))
                {
                    StatusBusiness statusBusiness = new StatusBusiness();
                    statusBusiness.Delete();
                }
                #endregion

                // This write comes after UpdatePreferences was read above, so allowAlerts for this
                // call still used the earlier value.
                if (hasLERegistry)
                {
                    settingsMonitorBusiness.SetSettingsValue("UpdatePreferences", "0");
                }

                largeEnterprise.customFlags = customFlags;
                largeEnterprise.policies = policies;
            }
        }

        /// <summary>
        /// Creates a hierarchy between the tabs and their alert flags. When a tab flag is invalid, its sub flags are also invalid
        /// </summary>
        /// <returns>Dictionary that maps tab flags to a collection of alert flags</returns>
        public Dictionary<CustomFlagsEnum, List<CustomFlagsEnum>> CreateTabsHierarchy()
        {
            // A new dictionary and new lists are built on each call, so callers may change the
            // result without affecting other calls. Dictionary.Add throws on a duplicate key, so
            // each tab flag can appear only once.
            Dictionary<CustomFlagsEnum, List<CustomFlagsEnum>> tabsHierarchy = new Dictionary<CustomFlagsEnum, List<CustomFlagsEnum>>();

            // Children include both the feature flags and their alert flags, so turning off a tab
            // also turns off its alerts directly.
            List<CustomFlagsEnum> systemFlags = new List<CustomFlagsEnum>();
            systemFlags.Add(CustomFlagsEnum.System_ShowStorageDevices);
            systemFlags.Add(CustomFlagsEnum.System_ShowStorageDeviceAlert_SA);
            systemFlags.Add(CustomFlagsEnum.System_ShowMemory);
            systemFlags.Add(CustomFlagsEnum.System_ShowMemoryAlert_SA);
            systemFlags.Add(CustomFlagsEnum.System_ShowBackup);
            systemFlags.Add(CustomFlagsEnum.System_ShowBackupAlert_SA);
            systemFlags.Add(CustomFlagsEnum.System_ShowRecoveryMedia);
            systemFlags.Add(CustomFlagsEnum.System_ShowRecoveryMediaAlert_SA);
            systemFlags.Add(CustomFlagsEnum.System_ShowSoftwareUpdates);
            systemFlags.Add(CustomFlagsEnum.System_ShowSoftwareUpdateAlert_SA);
            systemFlags.Add(CustomFlagsEnum.System_ShowBattery);
            systemFlags.Add(CustomFlagsEnum.System_ShowBatteryAlert_SA);
            systemFlags.Add(CustomFlagsEnum.System_ShowSystemInformation);
            systemFlags.Add(CustomFlagsEnum.System_ShowFilePrinter);

            tabsHierarchy.Add(CustomFlagsEnum.System_ShowSystem, systemFlags);

            List<CustomFlagsEnum> securityFlags = new List<CustomFlagsEnum>();
            securityFlags.Add(CustomFlagsEnum.Security_ShowVirusProtection);
            securityFlags.Add(CustomFlagsEnum.Security_ShowVirusProtectionAlert_SA);
            securityFlags.Add(CustomFlagsEnum.Security_ShowPassword);
            securityFlags.Add(CustomFlagsEnum.Security_ShowFirewall);
            securityFlags.Add(CustomFlagsEnum.Security_ShowFirewallAlert_SA);
            securityFlags.Add(CustomFlagsEnum.Security_ShowInternetConnection);
            securityFlags.Add(CustomFlagsEnum.Security_ShowFingerprint);

            tabsHierarchy.Add(CustomFlagsEnum.Security_ShowSecurity, securityFlags);

            List<CustomFlagsEnum> checkupFlags = new List<CustomFlagsEnum>();
            checkupFlags.Add(CustomFlagsEnum.Checkup_ShowHardwareScan);
            checkupFlags.Add(CustomFlagsEnum.Checkup_ShowHardwareScanAlert_SA);
            checkupFlags.Add(CustomFlagsEnum.Checkup_ShowDeviceManager);
            checkupFlags.Add(CustomFlagsEnum.Checkup_ShowDeviceManagerAlert_SA);
            checkupFlags.Add(CustomFlagsEnum.Checkup_ShowPredictiveMonitoring);
            checkupFlags.Add(CustomFlagsEnum.Checkup_ShowPredictiveMonitoringAlert_SA);
            checkupFlags.Add(CustomFlagsEnum.Checkup_ShowSnapshot);
            checkupFlags.Add(CustomFlagsEnum.Checkup_ShowSystemMonitor);
            checkupFlags.Add(CustomFlagsEnum.Checkup_ShowSystemMonitorAlert_SA);

            tabsHierarchy.Add(CustomFlagsEnum.Checkup_ShowCheckup, checkupFlags);

            List<CustomFlagsEnum> supportFlags = new List<CustomFlagsEnum>();
            supportFlags.Add(CustomFlagsEnum.Support_ShowAccessOnline);
            supportFlags.Add(CustomFlagsEnum.Support_ShowWarranty);
            supportFlags.Add(CustomFlagsEnum.Support_ShowWarrantyAlert_SA);
            supportFlags.Add(CustomFlagsEnum.Support_ShowConfigurationHistory);
            supportFlags.Add(CustomFlagsEnum.Support_ShowProductRegistration);
            supportFlags.Add(CustomFlagsEnum.Support_ShowProductRegistrationAlert_SA);
            supportFlags.Add(CustomFlagsEnum.Support_ShowPremiumSupport);
            supportFlags.Add(CustomFlagsEnum.Support_ShowSubmitServiceRequest);
            supportFlags.Add(CustomFlagsEnum.Support_ShowCheckRepairStatus);

            tabsHierarchy.Add(CustomFlagsEnum.Support_ShowSupport, supportFlags);

            return tabsHierarchy;
        }


        /// <summary>
        /// Creates a hierarchy between the alert flag on a screen message and the table message
        /// </summary>
        /// <returns>Dictionary that maps a Screen Alert flag to its Alert flag on the table</returns>
        public Dictionary<CustomFlagsEnum, CustomFlagsEnum> CreateScreenAlertsHierarchy()
        {
            // Maps each feature flag to its single alert flag, fourteen pairs in all. Each value
            // also appears in the child list of its tab in CreateTabsHierarchy.
            Dictionary<CustomFlagsEnum, CustomFlagsEnum> screenAlertsHierarchy = new Dictionary<CustomFlagsEnum, CustomFlagsEnum>() 
            {
                {CustomFlagsEnum.System_ShowStorageDevices, CustomFlagsEnum.System_ShowStorageDeviceAlert_SA},
                {CustomFlagsEnum.System_ShowMemory, CustomFlagsEnum.System_ShowMemoryAlert_SA},
                {CustomFlagsEnum.System_ShowBackup, CustomFlagsEnum.System_ShowBackupAlert_SA},
                {CustomFlagsEnum.System_ShowRecoveryMedia, CustomFlagsEnum.System_ShowRecoveryMediaAlert_SA},
                {CustomFlagsEnum.System_ShowSoftwareUpdates, CustomFlagsEnum.System_ShowSoftwareUpdateAlert_SA},
                {CustomFlagsEnum.System_ShowBattery, CustomFlagsEnum.System_ShowBatteryAlert_SA},
                {CustomFlagsEnum.Security_ShowVirusProtection, CustomFlagsEnum.Security_ShowVirusProtectionAlert_SA},
                {CustomFlagsEnum.Security_ShowFirewall, CustomFlagsEnum.Security_ShowFirewallAlert_SA},
                {CustomFlagsEnum.Checkup_ShowHardwareScan, CustomFlagsEnum.Checkup_ShowHardwareScanAlert_SA},
                {CustomFlagsEnum.Checkup_ShowDeviceManager, CustomFlagsEnum.Checkup_ShowDeviceManagerAlert_SA},
                {CustomFlagsEnum.Checkup_ShowPredictiveMonitoring, CustomFlagsEnum.Checkup_ShowPredictiveMonitoringAlert_SA},
                {CustomFlagsEnum.Checkup_ShowSystemMonitor, CustomFlagsEnum.Checkup_ShowSystemMonitorAlert_SA},
                {CustomFlagsEnum.Support_ShowWarranty, CustomFlagsEnum.Support_ShowWarrantyAlert_SA},
                {CustomFlagsEnum.Support_ShowProductRegistration, CustomFlagsEnum.Support_ShowProductRegistrationAlert_SA}
            };

            return screenAlertsHierarchy;
        }

        public List<CustomFlagsEnum> CreateSettingsFlags(bool updatePreferences, long policies)
        {
            List<CustomFlagsEnum> settingsFlags = new List<CustomFlagsEnum>();

            return settingsFlags;
        }

        /// <summary>
        /// Writes "1" or "0" depending on whether the flag's bit is set in flags. A mapped key may
        /// hold several setting names separated by '|', and each one gets the same value.
        /// </summary>
        public void UpdateKeyOnSettings(CustomFlagsEnum flag, long flags, SettingsMonitorBusiness settingsBusiness)
        {
            string key = GetSettingsKey(flag);
            string value = FlagUtil.IsFlagEnabled(flags, (long)flag) ? "1" : "0";

            // Example: System_ShowSoftwareUpdateAlert_SA yields two names, so two settings are
            // written with the same value.
            string[] splitKeys = key.Split(new char[] { '|' });

            foreach (string innerKey in splitKeys)
            {
                settingsBusiness.SetSettingsValue(innerKey, value);
            }
        }

        /// <summary>
        /// Maps an alert flag to the name of its Settings Monitor entry. A flag with no case here
        /// yields the empty string.
        /// </summary>
        public string GetSettingsKey(CustomFlagsEnum flag)
        {
            string key = string.Empty;

            switch (flag)
            {
                case CustomFlagsEnum.System_ShowStorageDeviceAlert_SA:
                    {
                        key = "AlertHDFreeSpace";
                        break;
                    }
                case CustomFlagsEnum.System_ShowMemoryAlert_SA:
                    {
                        key = "AlertMemoryPerformance";
                        break;
                    }
                case CustomFlagsEnum.System_ShowBackupAlert_SA:
                    {
                        key = "AlertBackupPerformance";
                        break;
                    }
                case CustomFlagsEnum.System_ShowRecoveryMediaAlert_SA:
                    {
                        key = "AlertRecoveryMediaPerformance";
                        break;
                    }
                case CustomFlagsEnum.System_ShowSoftwareUpdateAlert_SA:
                    {
                        // Two setting names are joined by '|' and UpdateKeyOnSettings splits them
                        // apart.
                        key = "AlertSoftwareUpdatePerformance_WU|AlertSoftwareUpdatePerformance_TVSU";
                        break;
                    }
                case CustomFlagsEnum.System_ShowBatteryAlert_SA:
                    {
                        key = "AlertBatteryPerformance";
                        break;
                    }
                case CustomFlagsEnum.Security_ShowVirusProtectionAlert_SA:
                    {
                        key = "AlertVirusProtectionPerformance";
                        break;
                    }
                case CustomFlagsEnum.Security_ShowFirewallAlert_SA:
                    { 
                        key = "AlertFirewallPerformance";
                        break;                       
                    }
                case CustomFlagsEnum.Checkup_ShowHardwareScanAlert_SA:
                    {
                        key = "AlertDiagnosticPerformance";
                        break;
                    }
                case CustomFlagsEnum.Checkup_ShowSystemMonitorAlert_SA:
                    {
                        key = "AlertSystemMonitorPerformance";
                        break;
                    }
                case CustomFlagsEnum.Checkup_ShowDeviceManagerAlert_SA:
                    {
                        key = "AlertDeviceManager";
                        break;
                    }
                case CustomFlagsEnum.Support_ShowWarrantyAlert_SA:
                    {
                        key = "AlertWarrantyPerformance";
                        break;
                    }
                case CustomFlagsEnum.Support_ShowProductRegistrationAlert_SA:
                    {
                        key = "AlertProductRegistrationPerformance";
                        break;
                    }
            }

            return key;
        }

        /// <summary>
        /// Returns the port as text. It is "0" when there is no data store, when the switch is
        /// missing or zero, or when the stored value is empty; otherwise it is the stored string,
        /// with no check that it is a valid port number.
        /// </summary>
        public string GetLEHttpPort()
        {
            bool isPolicy          = false;
            string leHttpPort       = "0";
            if (data != null)
            {
                string useLEHttpPort = data.ReadFlag(USE_LE_PORT, out isPolicy);

                // This uses the same integer-then-boolean parse as GetInformation, so non-numeric
                // switch text throws here as well.
                if (!string.IsNullOrEmpty(useLEHttpPort) && Convert.ToBoolean(Convert.ToInt32(useLEHttpPort)))
                {
                    leHttpPort = data.GetRegValue(isPolicy, CUSTOMIZATIONS, LE_PORT);

                    if (string.IsNullOrEmpty(leHttpPort))
                    {
                        leHttpPort = "0";
                    }
                }
            }

            return leHttpPort;

        }
    }
}
