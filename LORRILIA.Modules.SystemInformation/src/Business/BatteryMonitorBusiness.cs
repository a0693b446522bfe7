/*
 * Collects battery state for the machine, turns each battery's condition into an optional alert,
 * and attaches return-code flags, as the battery monitor in the alert framework. GetInfo picks a
 * reader by machine family. The Idea path either queries the energy-management status word through
 * GetIdeaEM9BatteryInfo, or loads a flag block from a bundled DLL and enumerates batteries from
 * WMI. The Think path reads each of two slots through the power-manager data object. GetAlert
 * classifies the resulting BatteryInfo objects and may rewrite their Condition before
 * GetReturnCode derives flags from that final state, and GetMainAlert chooses the one alert to
 * surface from the list.
 */
using LORRILIA.Core;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.SystemInformation.DataInterface;
using LORRILIA.Modules.SystemInformation.Entity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LORRILIA.Modules.SystemInformation.Business
{
    /// <summary>
    /// Monitor over a list of batteries: the base class is parameterized with
    /// List&lt;BatteryInfo&gt;, so GetInfo returns, and GetMainAlert receives, the whole list
    /// rather than a single battery.
    /// </summary>
    internal class BatteryMonitorBusiness : MonitorAlertBusiness<List<BatteryInfo>>
    {
        #region Class Variables

        /// <summary>
        /// File name appended to the power-manager install folder in LoadFromThinkData to form the
        /// SoftwarePath reported for Think batteries.
        /// </summary>
        private const string POWER_MANAGEMENT_EXECUTABLE_FILE = "PWMUI.EXE";

        /// <summary>
        /// Health string that makes LoadFromThinkData skip reading battery details;
        /// ConvertBatteryCondition also maps it to Not_Installed, alongside the spelling without a
        /// space.
        /// </summary>
        private const string NOT_INSTALLED = "NOT INSTALLED";
        private const string NOT_DETERMINED = "Not determined";
        private const string INVALID = "Invalid";
        /// <summary>
        /// Static, so every instance of this monitor hands the same object to the base class
        /// through GetMyLock.
        /// </summary>
        private static object batteryLock = new object();

        /// <summary>
        /// Message keys stored in BatteryWarrantyMessage. The barcode key applies when a cached
        /// warranty barcode exists but does not end with the battery's barcode. The battery key
        /// applies when either the cached barcode or the battery's barcode is empty.
        /// </summary>
        private const string BATTERY_WARRANTY_NOT_FOUND_BARCODE = "BatteryWarrantyNotFoundBarcode";
        private const string BATTERY_WARRANTY_NOT_FOUND_BATTERY = "BatteryWarrantyNotFoundBattery";

        /// <summary>
        /// Return codes of IBatteryThinkData.LoadBatteryInfo handled in LoadFromThinkData. Only 0
        /// leads to reading battery details. 5 marks the slot Not_Installed and 7 gives Error,
        /// while 6 and any unlisted code give Not_Determined.
        /// </summary>
        private const int THINK_BATTERY_NO_ERROR = 0;
        private const int THINK_BATTERY_NOT_FOUND = 5;
        private const int THINK_BATTERY_NOT_SUPPORTED = 6;
        private const int THINK_BATTERY_ERROR = 7;

        #endregion Class Variables

        #region Constructors

        /// <summary>
        ///  Method BatteryMonitorBusiness
        /// </summary>
        /// <param name="dataFactory">dataFactory</param>
        public BatteryMonitorBusiness(IDataFactory dataFactory)
            : base(dataFactory)
        {
        }

        #endregion Constructors

        #region Public Test Methods

        /// <summary>
        /// Method GetMyLock
        /// </summary>
        /// <returns>Lock object</returns>
        protected override object GetMyLock()
        {
            // Returns the shared static lock instead of a per-instance one.
            return batteryLock;
        }

        /// <summary>
        /// Method IsValid
        /// </summary>
        /// <returns>IsValid</returns>
        public override bool IsValid()
        {
            // Reports false for this monitor regardless of state; GetReturnCode checks
            // base.IsValid() instead, so this override does not affect the administrator flag
            // there.
            return false;
        }

        #endregion Public Test Methods

        #region Alert Methods

        /// <summary>
        /// Method GetAlert
        /// </summary>
        /// <param name="battery">Alert info</param>
        /// <returns>aAlert</returns>
        public Alert GetAlert(BatteryInfo battery)
        {
            // Builds the alert shell first, with an Id tied to the slot: slot 2 gives
            // "BatteryAlertSlot2", which GetMainAlert and GetInfo compare against known alert Ids.
            // Whether the alert is returned depends only on Description being set below.
            Alert alert = new Alert();

            alert.Title = "BatteryAlertTitle";
            alert.Category = "BatteryPerformance";
            alert.Module = "batteryScreen";
            alert.Menu = "system";
            alert.ImgToken = "batteryAlert";
            alert.Id = "BatteryAlertSlot" + battery.BatterySlotNumber;
            alert.TargetPipe = null;
            alert.Ignored = false;
            alert.Visible = true;

            Enumeration.BatteryStatusEnum batteryStatus = battery.Condition;

            // The software check runs before the vendor check, so a battery that is both
            // non-Evritra and without software gets the NonCritical software alert rather than the
            // Critical invalid one. Both checks are skipped for Not_Installed, so an empty slot
            // falls to the switch, where it produces no alert.
            if (!battery.BatterySoftwareInstalled && batteryStatus != Enumeration.BatteryStatusEnum.Not_Installed)
            {
                alert.Type = "NonCritical";
                alert.Description = "BatterySoftwareNotInstalled";
            }
            else if (!battery.IsEvritraBattery && batteryStatus != Enumeration.BatteryStatusEnum.Not_Installed)
            {
                alert.Type = "Critical";
                alert.Description = "BatteryAlertInvalid";
            }
            else
            {
                // Good, Normal and Not_Installed leave Description empty, which makes the method
                // return null below.
                switch (batteryStatus)
                {
                    case Enumeration.BatteryStatusEnum.Good:
                    case Enumeration.BatteryStatusEnum.Normal:
                    case Enumeration.BatteryStatusEnum.Not_Installed:
                        break;

                    case Enumeration.BatteryStatusEnum.Poor:
                        {
                            alert.Type = "Critical";
                            alert.Description = "BatteryConditionValuePoor";
                        }
                        break;

                    case Enumeration.BatteryStatusEnum.Fair:
                        {
                            alert.Type = "NonCritical";
                            alert.Description = "BatteryConditionValueFair";
                        }
                        break;

                    case Enumeration.BatteryStatusEnum.Damage:
                        {
                            alert.Type = "Critical";
                            alert.Description = "BatteryConditionValueDamage";
                        }
                        break;

                    case Enumeration.BatteryStatusEnum.Weak:
                        {
                            alert.Type = "NonCritical";
                            alert.Description = "BatteryConditionValueWeak";
                        }
                        break;

                    case Enumeration.BatteryStatusEnum.Unauthorized:
                        {
                            alert.Type = "Critical";
                            alert.Description = "BatteryConditionValueUnauthorized";
                        }
                        break;

                    // Error is folded into Not_Determined on the battery itself, so anything that
                    // reads Condition afterwards, such as GetReturnCode, sees Not_Determined
                    // rather than Error.
                    case Enumeration.BatteryStatusEnum.Not_Determined:
                    case Enumeration.BatteryStatusEnum.Error:
                        {
                            alert.Type = "NonCritical";
                            alert.Description = "BatteryNotDetermined";
                            battery.Condition = Enumeration.BatteryStatusEnum.Not_Determined;
                        }
                        break;

                    case Enumeration.BatteryStatusEnum.Invalid:
                        {
                            alert.Type = "Critical";
                            alert.Description = "BatteryAlertInvalid";
                            battery.Condition = Enumeration.BatteryStatusEnum.Invalid;
                        }
                        break;

                    // Any other value, such as None, is treated as missing software. The battery
                    // is rewritten to Not_Installed with BatterySoftwareInstalled false, which
                    // GetReturnCode later turns into NO_BATTERY_INSTALLED plus
                    // PWR_MNGR_NOT_INSTALLED.
                    default:
                        {
                            alert.Type = "NonCritical";
                            alert.Description = "BatterySoftwareNotInstalled";
                            battery.BatterySoftwareInstalled = false;
                            battery.Condition = Enumeration.BatteryStatusEnum.Not_Installed;
                        }
                        break;
                }
            }

            // A null result means no alert for this battery; GetInfo stores it in battery.Alert
            // and skips nulls when marking new alerts.
            if (string.IsNullOrEmpty(alert.Description))
            {
                return null;
            }

            return alert;
        }

        /// <summary>
        /// Method GetMainAlert
        /// </summary>
        /// <param name="alerts">List<alerts></alerts></param>
        /// <param name="result">result</param>
        /// <returns>Alert</returns>
        public override Alert GetMainAlert(List<Alert> alerts, List<BatteryInfo> result)
        {
            // Makes two passes over the batteries: the first flags each alert whose Id is absent
            // from the known list as new, and the second picks the alert to surface. The method
            // returns null when alerts is null or no battery carries an alert.
            Alert mainAlert = null;

            foreach (BatteryInfo battery in result)
            {
                if (battery.Alert != null && alerts != null)
                {
                    if (!alerts.Any(a => StringHelper.Equals(a.Id, battery.Alert.Id)))
                    {
                        battery.Alert.IsNewAlert = true;
                    }
                }
            }

            // Alerts matching a known entry with RemindMeType above -1 are passed over. The first
            // eligible Critical alert wins at once; otherwise the first eligible NonCritical one
            // is kept. Example: slot 1 NonCritical and slot 2 Critical, neither matched, returns
            // slot 2's alert. If slot 2's Id matched a known entry with RemindMeType 0, slot 1's
            // alert is returned instead.
            foreach (BatteryInfo battery in result)
            {
                if (battery.Alert != null && alerts != null)
                {
                    if (!(alerts.Any(a => a.RemindMeType > -1 && StringHelper.Equals(a.Id, battery.Alert.Id))))
                    {
                        if (battery.Alert.Type == "Critical")
                        {
                            mainAlert = battery.Alert;
                            break;
                        }
                        else if (battery.Alert.Type == "NonCritical" && mainAlert == null)
                        {
                            mainAlert = battery.Alert;
                        }
                    }
                }
            }
            return mainAlert;
        }

        #endregion Alert Methods

        #region Public Methods

        /// <summary>
        /// Returns this own custom flag.
        /// </summary>
        /// <returns> The custom flag of this monitor.</returns>
        public override Enumeration.CustomFlagsEnum GetFlag()
        {
            // Identifies this monitor by the System_ShowBattery custom flag.
            return Enumeration.CustomFlagsEnum.System_ShowBattery;
        }

        #endregion Public Methods

        #region Protected Methods

        /// <summary>
        /// Method GetInfo
        /// </summary>
        /// <returns>list<BatteryInfo></returns>
        protected override List<BatteryInfo> GetInfo()
        {
            List<BatteryInfo> batteryInfoList = new List<BatteryInfo>();
            // The Idea family is checked first, so a machine reporting both families is read only
            // through the Idea path. If neither family matches, the list stays empty and no alerts
            // or return codes are produced.
            FPSMBiosMonitorBusiness FPSMBiosBusiness = new FPSMBiosMonitorBusiness(this.DataFactory);

            if (FPSMBiosBusiness.IsIdeaFamily())
            {
                batteryInfoList.AddRange(GetIdeaBatteryInfo());
            }
            else if (FPSMBiosBusiness.IsThinkFamily())
            {
                batteryInfoList.AddRange(GetThinkBatteryInfo());
            }

            // Known alerts used to mark fresh ones; when this list is null, no battery's alert is
            // flagged as new here.
            List<Alert> alerts = StaticFields.AlertsXML;

            foreach (BatteryInfo battery in batteryInfoList)
            {
                // GetAlert must run before GetReturnCode because it can rewrite Condition and
                // BatterySoftwareInstalled. For instance, a battery left with condition None
                // becomes Not_Installed here and then receives NO_BATTERY_INSTALLED.
                battery.Alert = GetAlert(battery);
                if (battery.Alert != null && alerts != null)
                {
                    if (!alerts.Any(a => StringHelper.Equals(a.Id, battery.Alert.Id)))
                    {
                        battery.Alert.IsNewAlert = true;
                    }
                }
            }

            this.GetReturnCode(batteryInfoList);

            return batteryInfoList;
        }

        /// <summary>
        /// Method GetReturnCode
        /// </summary>
        /// <param name="batteryInfoList">list<BatteryInfo></param>
        private void GetReturnCode(List<BatteryInfo> batteryInfoList)
        {
            // Logs the count; flags are derived for each battery only when the list is non-empty.
            LORRILIA.Core.Logger.getInstance().info("Battery count ", batteryInfoList.Count);

            if (batteryInfoList.Count > 0)
            {
                FPSMBiosMonitorBusiness FPSMBiosBusiness = new FPSMBiosMonitorBusiness(this.DataFactory);
                foreach (BatteryInfo battery in batteryInfoList)
                {
                    // Not_Installed replaces any earlier code by plain assignment and clears the
                    // vendor and removable flags; every other outcome combines bits with OR. So a
                    // non-Evritra battery without software, read while base validity is false,
                    // carries GENERIC_BATTERY_INSTALLED, PWR_MNGR_NOT_INSTALLED and
                    // DISABLED_BY_ADMINISTRATOR together.
                    if (battery.Condition == Enumeration.BatteryStatusEnum.Not_Installed)
                    {
                        battery.ReturnCode = BatteryInfo.BatteryReturnCodesEnum.NO_BATTERY_INSTALLED;
                        battery.IsEvritraBattery = false;
                        battery.IsRemovable = false;
                    }
                    else if (!battery.IsEvritraBattery)
                    {
                        battery.ReturnCode |= BatteryInfo.BatteryReturnCodesEnum.GENERIC_BATTERY_INSTALLED;
                    }

                    if (!battery.BatterySoftwareInstalled)
                    {
                        battery.ReturnCode |= BatteryInfo.BatteryReturnCodesEnum.PWR_MNGR_NOT_INSTALLED;
                    }

                    // Uses the base class's validity, not this class's override that returns
                    // false.
                    if (!base.IsValid())
                    {
                        battery.ReturnCode |= BatteryInfo.BatteryReturnCodesEnum.DISABLED_BY_ADMINISTRATOR;
                    }

                    //Following code removes the sign-bit from the return code
                    //this is because the sign-bit is introducing negative numbers to the
                    //performancecounter device
                    battery.ReturnCode = (BatteryInfo.BatteryReturnCodesEnum)(UtilsEnum.LORRILIA_API_REVERSE_INVALID & (uint)battery.ReturnCode);
                    // The masked code is what gets logged, together with the ID and the final
                    // condition.
                    LORRILIA.Core.Logger.getInstance().info("Battery ID#", battery.ID, "return  code:", battery.ReturnCode, "condition:", battery.Condition);
                }
            }
        }

        /// <summary>   Gets idea battery information. </summary>
        /// <returns>   The idea battery information. </returns>
        public List<BatteryInfo> GetIdeaBatteryInfo()
        {
            // This default BatteryInfo is what gets added when the data object is missing or the
            // DLL is absent; its fields keep their BatteryInfo defaults.
            List<BatteryInfo> batteryInfoList = new List<BatteryInfo>();
            BatteryInfo batteryInfo = new BatteryInfo();

            IBatteryIdeaData ideaData = LORRILIA.Core.ErrorHandler.getInstance().TryExecute<IBatteryIdeaData>(DataFactory.GetIdeaBatteryData);
            if (ideaData == null)
            {
                batteryInfoList.Add(batteryInfo);
            }
            else
            {
                // Bitness falls back to false on failure, so the 32-bit lookups are tried.
                bool is64Bits = LORRILIA.Core.ErrorHandler.getInstance().TryExecute<bool>(() => new MachineMonitorBusiness(DataFactory).Is64Bits(), false);

                string softwarePath = LORRILIA.Core.ErrorHandler.getInstance().TryExecute<string>(() => ideaData.GetEnergyManagerPath(is64Bits), "");

                // A non-empty energy-manager path sends the whole reading to
                // GetIdeaEM9BatteryInfo, bypassing the DLL route below.
                if (!string.IsNullOrEmpty(softwarePath))
                {
                    return GetIdeaEM9BatteryInfo(softwarePath, ideaData);
                }

                if (is64Bits)
                {
                    softwarePath = LORRILIA.Core.ErrorHandler.getInstance().TryExecute<string>(ideaData.Get64BitPath, "");
                }
                else
                {
                    softwarePath = LORRILIA.Core.ErrorHandler.getInstance().TryExecute<string>(ideaData.Get32BitPath, "");
                }

                // With no install path for the detected bitness, one entry marked without software
                // is returned. GetAlert reports it as BatterySoftwareNotInstalled unless its
                // condition is Not_Installed.
                if (string.IsNullOrEmpty(softwarePath))
                {
                    batteryInfo.BatterySoftwareInstalled = false;
                    batteryInfoList.Add(batteryInfo);
                    return batteryInfoList;
                }

                // FixPath restores a drive colon when the stored path has none.
                // GetBatterySoftwarePath then swaps in the alternative executable only if that
                // file exists.
                softwarePath = FixPath(softwarePath);
                softwarePath = GetBatterySoftwarePath(softwarePath);

                string softwareDllPath = GetBatterySoftwareDLLPath();

                if (ideaData.CheckDllPathExists(softwareDllPath))
                {
                    try
                    {
                        // The flag block read from the DLL applies to every battery that
                        // LoadBatteryFromWMI creates. The IsRemovable and IsEvritraBattery
                        // arguments come from the fresh BatteryInfo and so carry its defaults;
                        // each battery's IsEvritraBattery is recomputed from ILLEGAL_BAT inside.
                        BatteryInfomation batteryInformation = ideaData.LoadBatteryFromSoftwareDLL(softwareDllPath);

                        batteryInfo.BatterySoftwareInstalled = true;
                        batteryInfo.SoftwarePath = softwarePath;

                        batteryInfoList.AddRange(LoadBatteryFromWMI(batteryInformation, batteryInfo.SoftwarePath, batteryInfo.BatterySoftwareInstalled, batteryInfo.IsRemovable, batteryInfo.IsEvritraBattery, ideaData));
                    }
                    catch (Exception exception)
                    {
                        // On failure the half-filled entry is discarded and a fresh default one is
                        // added in its place.
                        batteryInfo = new BatteryInfo();
                        batteryInfoList.Add(batteryInfo);
                        LORRILIA.Core.ErrorHandler.getInstance().Handle(exception);
                    }
                }
                else
                {
                    batteryInfoList.Add(batteryInfo);
                }
            }

            return batteryInfoList;
        }

        /// <summary>   Gets idea em 9 battery information. </summary>
        /// <param name="softwarePath"> Full pathname of the software file. </param>
        /// <returns>   The idea em 9 battery information. </returns>
        public List<BatteryInfo> GetIdeaEM9BatteryInfo(string softwarePath, IBatteryIdeaData ideaData)
        {
            List<BatteryInfo> batteryInfoList = new List<BatteryInfo>();
            BatteryInfo battery1 = new BatteryInfo();

            // Bitness is read directly here and selects which variant of the status query runs.
            bool is64Bits = new MachineMonitorBusiness(DataFactory).Is64Bits();

            // A battery count of 0, including the fallback when the WMI query fails, yields a
            // single Not_Installed entry.
            int batterycount = LORRILIA.Core.ErrorHandler.getInstance().TryExecute<int>(ideaData.CheckBatteryCountFromWMI, 0);

            if (batterycount > 0)
            {
                long statusCode = -1;

                // A failed status query falls back to 0, where no bit is set: slot 1 reads Normal
                // and is kept, and slot 2 is dropped because bit 0x4000 is absent.
                statusCode = LORRILIA.Core.ErrorHandler.getInstance().TryExecute<long>(() => ideaData.GetIdeaEM9BatteryStatus(is64Bits), 0);

                battery1.Condition = GetPrimaryBatteryStatus(statusCode);
                battery1.BatterySlotNumber = 1;

                BatteryInfo battery2 = new BatteryInfo();
                battery2.Condition = GetSecondaryBatteryStatus(statusCode);
                battery2.BatterySlotNumber = 2;

                // Slots are filtered by bits of the same word. With statusCode 0x4180, slot 1 has
                // both 128 and 256 set, so it is dropped even though its status reads
                // Unauthorized. Slot 2 has 0x4000 set and neither 1024 nor 8192, so only battery2,
                // reading Normal, is returned. The list is empty when both slots are dropped.
                if (isValidInstalledBattery(statusCode, 1))
                {
                    batteryInfoList.Add(battery1);
                }

                if (HasSecondBattery(statusCode) && isValidInstalledBattery(statusCode, 2))
                {
                    batteryInfoList.Add(battery2);
                }
            }
            else
            {
                battery1.Condition = Enumeration.BatteryStatusEnum.Not_Installed;
                batteryInfoList.Add(battery1);
            }

            // Every entry, including the Not_Installed placeholder, is marked as having software
            // and gets the path and the cached warranty data.
            foreach (BatteryInfo battery in batteryInfoList)
            {
                battery.SoftwarePath = softwarePath;
                PopulateBatteryWarrantyFromCache(battery);
                battery.BatterySoftwareInstalled = true;
            }

            return batteryInfoList;
        }

        /// <summary>
        /// Method isValidInstalledBattery
        /// </summary>
        /// <param name="statuscode">statuscode</param>
        /// <param name="batterySlot">batterySlot</param>
        /// <returns>bool</returns>
        private bool isValidInstalledBattery(long statuscode, int batterySlot)
        {
            // A slot is rejected only when both of its bits are set: 128 and 256 for slot 1, or
            // 1024 and 8192 for any other slot number. These are the bits that
            // GetPrimaryBatteryStatus and GetSecondaryBatteryStatus read as Unauthorized and Weak.
            // Example: 0x0080 alone keeps slot 1, while 0x0180 drops it.
            if (batterySlot == 1)
            {
                return !((statuscode & 128) == 128 && (statuscode & 256) == 256);
            }
            else
            {
                return !((statuscode & 1024) == 1024 && (statuscode & 8192) == 8192);
            }
        }

        /// <summary>   Checks the status of the battery. </summary>
        /// <param name="statusCode">   The status code returned by the AcpiMetri Evritra. </param>
        /// <returns>   The primary battery status. </returns>
        public Enumeration.BatteryStatusEnum GetPrimaryBatteryStatus(long statusCode)
        {
            // The checks run in priority order, so when several bits are set the first one wins:
            // 0x0108 has both 0x0100 and 0x0008 and yields Weak. The None initializer is always
            // replaced, since the last branch gives Normal.
            Enumeration.BatteryStatusEnum status = Enumeration.BatteryStatusEnum.None;

            //unauthorized replacement battery packs
            if ((statusCode & 0x0080) == 0x0080)
            {
                status = Enumeration.BatteryStatusEnum.Unauthorized;
            }
            else if ((statusCode & 0x0100) == 0x0100)//Battery life has passed the guarantee value.
            {
                status = Enumeration.BatteryStatusEnum.Weak;
            }
            else if ((statusCode & 0x0008) == 0x0008)//Unsupported charging battery packs
            {
                status = Enumeration.BatteryStatusEnum.Damage;
            }
            else
            {
                status = Enumeration.BatteryStatusEnum.Normal;
            }

            return status;
        }

        /// <summary>   Gets secondary battery status. </summary>
        /// <param name="statusCode">   The status code returned by the AcpiMetric Evritra. </param>
        /// <returns>   The secondary battery status. </returns>
        public Enumeration.BatteryStatusEnum GetSecondaryBatteryStatus(long statusCode)
        {
            // Same precedence as the primary check, but on bits 0x0400, 0x2000 and 0x0010. For
            // example, 0x2010 yields Weak, while 0x0010 alone yields Damage.
            Enumeration.BatteryStatusEnum status = Enumeration.BatteryStatusEnum.None;

            //unauthorized replacement battery packs
            if ((statusCode & 0x0400) == 0x0400)//Unauthorized replacement battery packs
            {
                status = Enumeration.BatteryStatusEnum.Unauthorized;
            }
            else if ((statusCode & 0x2000) == 0x2000)//Battery life has passed the guarantee value.
            {
                status = Enumeration.BatteryStatusEnum.Weak;
            }
            else if ((statusCode & 0x0010) == 0x0010)//Unsupported charging battery packs
            {
                status = Enumeration.BatteryStatusEnum.Damage;
            }
            else
            {
                status = Enumeration.BatteryStatusEnum.Normal;
            }

            return status;
        }

        /// <summary>
        /// Method HasSecondBattery
        /// </summary>
        /// <param name="statusCode">Status code</param>
        /// <returns>bool</returns>
        public bool HasSecondBattery(long statusCode)
        {
            // Bit 0x4000 gates whether slot 2 is considered at all in GetIdeaEM9BatteryInfo:
            // 0x4000 returns true, 0x0400 returns false.
            return (statusCode & 0x4000) == 0x4000;
        }

        /// <summary> Gets THINK battery information for both battery slots.
        ///           If Power Manager is not installed, the condition is reported as not determined.</summary>
        /// <returns> List of Monitor.battery information. </returns>
        public List<BatteryInfo> GetThinkBatteryInfo()
        {
            List<BatteryInfo> batteryInfoList = new List<BatteryInfo>();

            // The count falls back to 0 on failure, which yields one Not_Installed entry.
            int batterycount = LORRILIA.Core.ErrorHandler.getInstance().TryExecute<int>(DataFactory.GetThinkBatteryData().CheckBatteryCountFromWMI, 0);

            Logger.getInstance().info("GetThinkBatteryInfo:: Number of installed batteries: " + batterycount.ToString());

            if (batterycount > 0)
            {
                // Both slots are always read when the software is present, and IsBatteryValid then
                // decides which to keep, so the result holds zero, one or two entries.
                if (isThinkBatterySoftwareInstalled())
                {
                    // Get values for both batteries
                    BatteryInfo battery1 = LoadFromThinkData(1);
                    BatteryInfo battery2 = LoadFromThinkData(2);

                    if (IsBatteryValid(battery1, 1))
                    {
                        Logger.getInstance().info("GetThinkBatteryInfo:: 1st battery slot is valid");
                        batteryInfoList.Add(battery1);
                    }
                    if (IsBatteryValid(battery2, 2))
                    {
                        Logger.getInstance().info("GetThinkBatteryInfo:: 2nd battery slot is valid");
                        batteryInfoList.Add(battery2);
                    }
                }
                else
                {
                    // Without the power manager the slots are not read, so one Not_Determined
                    // entry without software is returned; GetAlert turns it into the NonCritical
                    // software alert.
                    BatteryInfo battery1 = new BatteryInfo();
                    battery1.BatterySoftwareInstalled = false;
                    battery1.Condition = Enumeration.BatteryStatusEnum.Not_Determined;
                    batteryInfoList.Add(battery1);
                }
            }
            else
            {
                BatteryInfo battery1 = new BatteryInfo();
                battery1.Condition = Enumeration.BatteryStatusEnum.Not_Installed;
                batteryInfoList.Add(battery1);
            }
            return batteryInfoList;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, Error disqualifies only slots other than 1,
        /// while Not_Installed and None disqualify any slot. Example: slot 1 with Error is kept and
        /// later alerts as BatteryNotDetermined, while slot 2 with Error is dropped.
        /// </summary>
        private bool IsBatteryValid(BatteryInfo battery, uint batterySlotNumber)
        {
            bool valid = true;
            if (battery.Condition.Equals(LORRILIA.Modules.SystemInformation.Enumeration.BatteryStatusEnum.Not_Installed) ||
                battery.Condition.Equals(LORRILIA.Modules.SystemInformation.Enumeration.BatteryStatusEnum.Error) && batterySlotNumber != 1 ||
                battery.Condition.Equals(LORRILIA.Modules.SystemInformation.Enumeration.BatteryStatusEnum.None))
            {
                valid = false;
            }
            return valid;
        }

        /// <summary>
        /// Method isThinkBatterySoftwareInstalled
        /// </summary>
        /// <returns>bool</returns>
        private bool isThinkBatterySoftwareInstalled()
        {
            // Any non-empty install path counts as installed; this method does not check the path
            // on disk.
            string softwarePath = DataFactory.GetThinkBatteryData().GetPwrMgrInstallPath();
            return !string.IsNullOrEmpty(softwarePath);
        }

        /// <summary>
        /// Method LoadFromThinkData
        /// </summary>
        /// <param name="batterySlotNumber">batterySlotNumber</param>
        /// <returns>BatteryInfo</returns>
        private BatteryInfo LoadFromThinkData(uint batterySlotNumber)
        {
            BatteryInfo battery = new BatteryInfo();
            // Starts empty so the catch block can record whatever path was reached before a
            // failure: empty, the raw install folder, or the folder combined with the executable
            // name.
            string softwarePath = "";
            LORRILIA.Core.Logger.getInstance().info("Checking battery slot ", batterySlotNumber);

            try
            {
                IBatteryThinkData thinkData = DataFactory.GetThinkBatteryData();
                softwarePath = thinkData.GetPwrMgrInstallPath();
                int result = -1;
                // An empty install path leaves Condition at its BatteryInfo default and
                // SoftwarePath unset.
                if (string.IsNullOrEmpty(softwarePath))
                {
                    LORRILIA.Core.Logger.getInstance().info("Think app path is null/empty");
                    battery.BatterySoftwareInstalled = false;
                }
                else
                {
                    LORRILIA.Core.Logger.getInstance().info("Think app path: ", softwarePath);
                    softwarePath = Path.Combine(softwarePath, POWER_MANAGEMENT_EXECUTABLE_FILE);
                    // LoadBatteryInfo is called before any getter, and its code decides whether
                    // details are read at all.
                    result = thinkData.LoadBatteryInfo(batterySlotNumber);
                    LORRILIA.Core.Logger.getInstance().info("Think Battery Return code: ", result);
                    battery.SoftwarePath = softwarePath;
                    battery.BatterySoftwareInstalled = true;
                    switch (result)
                    {
                        case THINK_BATTERY_NO_ERROR:
                            {
                                // The health string is converted first. Details, slot number and
                                // ID are filled only when it is not exactly NOT_INSTALLED, so in
                                // every other outcome BatterySlotNumber keeps its default and
                                // GetAlert builds the alert Id from that default.
                                string condition = thinkData.GetHealth();
                                battery.Condition = ConvertBatteryCondition(condition);

                                if (condition != NOT_INSTALLED)
                                {
                                    battery.BarCodingNumber = thinkData.GetBarCode();
                                    // ID joins barcode, name and slot number: barcode "A1", name
                                    // "B" and slot 2 give "A1B2".
                                    battery.ID = battery.BarCodingNumber + thinkData.GetName() + batterySlotNumber;
                                    battery.IsEvritraBattery = thinkData.IsEvritraBattery();
                                    battery.BatterySlotNumber = batterySlotNumber;
                                    battery.IsRemovable = !thinkData.IsNonReplaceableBattery();
                                    battery.ChargeStatus = thinkData.GetChargeStatus();
                                    battery.RemainingPercent = thinkData.GetRemainingPercent();
                                    battery.RemainingTime = thinkData.GetRemainingTime();
                                    battery.RemainingCapacity = thinkData.GetRemainingCapacity();
                                    battery.FullChargeCapacity = thinkData.GetFullChargeCapacity();
                                    battery.Voltage = thinkData.GetVoltage();
                                    battery.Current = thinkData.GetCurrent();
                                    battery.Temperature = thinkData.GetTemperature();
                                    battery.CycleCount = thinkData.GetCycleCount();
                                    battery.ManufactureName = thinkData.GetManufactureName();
                                    // Date strings are normalised through Util.GetFormattedDate,
                                    // the same formatter used for the cached warranty date.
                                    battery.ManufactureDate = LORRILIA.Core.Util.GetFormattedDate(thinkData.GetManufactureDate());
                                    battery.FirstUsedDate = LORRILIA.Core.Util.GetFormattedDate(thinkData.GetFirstUsedDate());
                                    battery.SerialNumber = thinkData.GetSerialNumber();
                                    battery.PWMCondition = (Enumeration.PWMConditionEnum)thinkData.GetCondition();
                                    battery.Wattage = thinkData.GetWattage();
                                    // The warranty lookup runs after BarCodingNumber is set,
                                    // because the matching compares the cached barcode's ending
                                    // with it.
                                    PopulateBatteryWarrantyFromCache(battery);
                                    // A non-Evritra pack has its health-based condition overridden
                                    // with Invalid, which GetAlert reports as Critical
                                    // BatteryAlertInvalid when the software is installed.
                                    if (!battery.IsEvritraBattery)
                                    {
                                        battery.Condition = Enumeration.BatteryStatusEnum.Invalid;
                                    }
                                }
                            }
                            break;

                        case THINK_BATTERY_NOT_FOUND:
                            battery.Condition = Enumeration.BatteryStatusEnum.Not_Installed;
                            break;

                        case THINK_BATTERY_ERROR:
                            battery.Condition = Enumeration.BatteryStatusEnum.Error;
                            break;

                        case THINK_BATTERY_NOT_SUPPORTED:
                            battery.Condition = Enumeration.BatteryStatusEnum.Not_Determined;
                            break;

                        default:
                            battery.Condition = Enumeration.BatteryStatusEnum.Not_Determined;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception, including one from a getter midway, leaves the fields already set
                // in place and marks the slot Not_Determined.
                battery.SoftwarePath = softwarePath;
                battery.Condition = Enumeration.BatteryStatusEnum.Not_Determined;
                ErrorHandler.getInstance().Handle(ex);
            }
            return battery;
        }

        /// <summary>
        /// Method PopulateBatteryWarrantyFromCache
        /// </summary>
        /// <param name="battery">battery</param>
        private void PopulateBatteryWarrantyFromCache(BatteryInfo battery)
        {
            try
            {
                // Warranty data comes from the settings monitor's information, not from the
                // battery.
                SettingsInfo settings = new SettingsMonitorBusiness(this.DataFactory).GetInformation();

                string warrantyDate = settings.BatteryWarrantyDate;
                string warrantyBar = settings.BatteryBarCode;

                // A cached barcode sets ValidWarranty whether or not it matches. The battery
                // counts as original when the cached barcode ends with the battery's barcode,
                // ignoring case: cached "XY12AB" matches battery "12AB", while battery "12AC" gets
                // the barcode-not-found message. Batteries from LoadBatteryFromWMI have an empty
                // barcode and receive the battery-not-found message.
                if (!string.IsNullOrEmpty(warrantyBar))
                {
                    battery.ValidWarranty = true;
                    if (string.IsNullOrEmpty(battery.BarCodingNumber))
                    {
                        battery.BatteryWarrantyMessage = BATTERY_WARRANTY_NOT_FOUND_BATTERY;
                    }
                    else if (warrantyBar.EndsWith(battery.BarCodingNumber, StringComparison.InvariantCultureIgnoreCase))
                    {
                        battery.OriginalBattery = true;
                    }
                    else
                    {
                        battery.BatteryWarrantyMessage = BATTERY_WARRANTY_NOT_FOUND_BARCODE;
                    }
                }
                else
                {
                    battery.BatteryWarrantyMessage = BATTERY_WARRANTY_NOT_FOUND_BATTERY;
                }

                // The date is applied independently of the barcode outcome.
                if (!string.IsNullOrEmpty(warrantyDate))
                {
                    battery.Warranty = LORRILIA.Core.Util.GetFormattedDate(warrantyDate);
                }
            }
            catch (Exception ex)
            {
                // Handling the exception here means a failed settings read leaves the battery
                // without warranty data but does not abort the caller's loop.
                ErrorHandler.getInstance().Handle(ex);
            }
        }

        /// <summary>
        /// Method IsPowerManagerInstalled
        /// </summary>
        /// <param name="thinkData">thinkData</param>
        /// <returns>bool</returns>
        private bool IsPowerManagerInstalled(IBatteryThinkData thinkData)
        {
            // A failed lookup and an empty path both read as not installed, through the
            // empty-string fallback.
            string applicationPath = LORRILIA.Core.ErrorHandler.getInstance().TryExecute<string>(thinkData.GetPwrMgrInstallPath, "");
            bool isInstalled = !string.IsNullOrEmpty(applicationPath);

            return isInstalled;
        }

        /// <summary>
        /// Method IsEnergyManagerInstalled
        /// </summary>
        /// <returns>bool</returns>
        public bool IsEnergyManagerInstalled()
        {
            // Same path lookup that GetIdeaBatteryInfo uses to choose the EM9 route, so a true
            // result here corresponds to that route being taken for the same data.
            IBatteryIdeaData ideaData = LORRILIA.Core.ErrorHandler.getInstance().TryExecute<IBatteryIdeaData>(DataFactory.GetIdeaBatteryData);

            bool is64Bits = LORRILIA.Core.ErrorHandler.getInstance().TryExecute<bool>(() => new MachineMonitorBusiness(DataFactory).Is64Bits(), false);

            string applicationPath = LORRILIA.Core.ErrorHandler.getInstance().TryExecute<string>(() => ideaData.GetEnergyManagerPath(is64Bits), "");
            bool isInstalled = !string.IsNullOrEmpty(applicationPath);

            return isInstalled;
        }

        /// <summary>
        /// Method GetBatterySoftwarePath
        /// </summary>
        /// <param name="strAPP">strAPP</param>
        /// <returns>path</returns>
        private string GetBatterySoftwarePath(string strAPP)
        {
            // String.Replace is case-sensitive, so only that exact spelling is mapped. For
            // example, "C:\X\Energy Management.exe" becomes "C:\X\Open EnergyManagement.exe",
            // which is kept only if that file exists; otherwise the input is returned.
            string path = strAPP.Replace("Energy Management.exe", "Open EnergyManagement.exe");  // Mapping Software label

            // Check if file exsit
            DirectoryInfo di = new DirectoryInfo(path);
            // DirectoryInfo resolves the string to a full path for the existence check.
            if (File.Exists(di.FullName))
            {
                return path;
            }
            else
            {
                // return the default
                return strAPP;
            }
        }

        /// <summary>
        /// Method ConvertBatteryCondition
        /// </summary>
        /// <param name="condition">condition</param>
        /// <returns>BatteryStatusEnum</returns>
        private Enumeration.BatteryStatusEnum ConvertBatteryCondition(string condition)
        {
            // Maps the health colours; any unrecognised string falls through to Not_Determined.
            if (LORRILIA.Core.Helper.StringHelper.Equals(condition, "RED"))
            {
                return Enumeration.BatteryStatusEnum.Poor;
            }
            else if (LORRILIA.Core.Helper.StringHelper.Equals(condition, "YELLOW"))
            {
                return Enumeration.BatteryStatusEnum.Fair;
            }
            else if (LORRILIA.Core.Helper.StringHelper.Equals(condition, "GREEN"))
            {
                return Enumeration.BatteryStatusEnum.Good;
            }
            else if (LORRILIA.Core.Helper.StringHelper.Equals(condition, "NOTINSTALLED") || LORRILIA.Core.Helper.StringHelper.Equals(condition, NOT_INSTALLED))
            {
                return Enumeration.BatteryStatusEnum.Not_Installed;
            }
            else
            {
                return Enumeration.BatteryStatusEnum.Not_Determined;
            }
        }

        /// <summary>
        /// Method GetBatterySoftwareDLLPath
        /// </summary>
        /// <returns>string</returns>
        private string GetBatterySoftwareDLLPath()
        {
            // The DLL is taken from the application's own folder, under a Battery subfolder chosen
            // by bitness, such as Battery\64\EvritraEmExpandedAPI.dll on a 64-bit system.
            string path = LORRILIA.Core.Util.LORRILIAAppPath;

            if (new MachineMonitorBusiness(DataFactory).Is64Bits())
            {
                path = System.IO.Path.Combine(path, "Battery\\64\\EvritraEmExpandedAPI.dll");
            }
            else
            {
                path = System.IO.Path.Combine(path, "Battery\\32\\EvritraEmExpandedAPI.dll");
            }

            return path;
        }

        /// <summary>
        /// Method LoadBatteryFromWMI
        /// </summary>
        /// <param name="batteryInformation">batteryInformation</param>
        /// <param name="softwarePath">softwarePath</param>
        /// <param name="batterySoftwareInstalled">batterySoftwareInstalled</param>
        /// <param name="isRemovable">isRemovable</param>
        /// <param name="isEvritraBattery">isEvritraBattery</param>
        /// <param name="ideaData">ideaData</param>
        /// <returns>List<BatteryInfo></returns>
        private List<BatteryInfo> LoadBatteryFromWMI(
            BatteryInfomation batteryInformation,
            string softwarePath,
            bool batterySoftwareInstalled,
            bool isRemovable,
            bool isEvritraBattery,
            IBatteryIdeaData ideaData)
        {
            List<BatteryInfo> localbatteryInfoList = new List<BatteryInfo>();

            try
            {
                BatteryInfo batteryInfo;

                int i = 0;

                bool noBatterymatch = true;

                // One entry per WMI string, numbered 1, 2 and so on in enumeration order; the WMI
                // string becomes the ID and the barcode stays empty.
                foreach (string battery in ideaData.GetBatteryDataFromWmi())
                {
                    noBatterymatch = false;
                    batteryInfo = new BatteryInfo();

                    i++;
                    batteryInfo.BatterySlotNumber = (uint)i;
                    batteryInfo.ID = battery;
                    batteryInfo.BarCodingNumber = "";

                    // The flag block is shared, so every battery in the loop gets the same
                    // condition: BAT_FAILURE wins as Fair over MAIN_BAT_BAD as Poor, otherwise
                    // Good.
                    if (batteryInformation.BAT_FAILURE)
                    {
                        batteryInfo.Condition = Enumeration.BatteryStatusEnum.Fair;
                    }
                    else if (batteryInformation.MAIN_BAT_BAD)
                    {
                        batteryInfo.Condition = Enumeration.BatteryStatusEnum.Poor;
                    }
                    else
                    {
                        batteryInfo.Condition = Enumeration.BatteryStatusEnum.Good;
                    }

                    batteryInfo.SoftwarePath = softwarePath;
                    batteryInfo.BatterySoftwareInstalled = batterySoftwareInstalled;
                    batteryInfo.ValidWarranty = false;
                    batteryInfo.OriginalBattery = false;

                    batteryInfo.IsEvritraBattery = !batteryInformation.ILLEGAL_BAT;
                    batteryInfo.IsRemovable = isRemovable;
                    PopulateBatteryWarrantyFromCache(batteryInfo);
                    // A pack flagged illegal becomes Invalid only when the software is installed;
                    // otherwise its flag-based condition stands.
                    if (!batteryInfo.IsEvritraBattery)
                    {
                        if (batterySoftwareInstalled)
                        {
                            batteryInfo.Condition = Enumeration.BatteryStatusEnum.Invalid;
                        }
                    }
                    localbatteryInfoList.Add(batteryInfo);
                }

                // A placeholder Not_Installed entry is added only when WMI lists no battery and
                // every flag is clear. If WMI lists nothing but some flag is set, the list stays
                // empty.
                if (noBatterymatch && IsEmptyBatteryInformation(batteryInformation))
                {
                    batteryInfo = new BatteryInfo();
                    batteryInfo.Condition = Enumeration.BatteryStatusEnum.Not_Installed;
                    batteryInfo.SoftwarePath = softwarePath;
                    batteryInfo.BatterySoftwareInstalled = batterySoftwareInstalled;
                    localbatteryInfoList.Add(batteryInfo);
                }
            }
            catch (Exception ex)
            {
                // A failure midway through the loop keeps the entries built so far.
                LORRILIA.Core.ErrorHandler.getInstance().Handle(ex);
            }

            return localbatteryInfoList;
        }

        /// <summary>   Determine if empty battery information. </summary>
        /// <returns>   true if empty battery information. </returns>
        private bool IsEmptyBatteryInformation(BatteryInfomation batteryInformation)
        {
            // True only when all eight flags are false.
            return !batteryInformation.BAT_72HRs &&
                 !batteryInformation.BAT_FAILURE &&
                 !batteryInformation.FAST_CHARGE &&
                 !batteryInformation.FCC_RUNNING &&
                 !batteryInformation.MAIN_BAT_BAD &&
                 !batteryInformation.RESERVED_GET_MODE &&
                 !batteryInformation.SECOND_BAT_BAD &&
                 !batteryInformation.STORAGE_MODE;
        }

        /// <summary>
        /// Rewrites, in place, each PowerManagerPath value that lacks a colon, using the same
        /// reconstruction as FixPath. Dictionaries without that key, or whose value already has a
        /// colon, are left unchanged.
        /// </summary>
        [Obsolete]
        public static void WorkarroundPathSoftware(List<Dictionary<string, string>> list)
        {
            foreach (Dictionary<string, string> dic in list)
            {
                string output = string.Empty;
                string strAPP = string.Empty;

                if (dic.TryGetValue("PowerManagerPath", out strAPP) == true)
                {
                    if (strAPP.IndexOf(':') == -1)
                    {
                        string[] parts = strAPP.Split('\\');
                        for (int i = 0; i < parts.Length; i++)
                        {
                            if (i == 1 && !LORRILIA.Core.Helper.StringHelper.Equals(parts[1], ":"))
                            {
                                output += ":\\";
                            }
                            output = System.IO.Path.Combine(output, parts[i]);
                        }
                        dic["PowerManagerPath"] = output;
                    }
                    else
                    {
                        output = strAPP;
                    }
                }
            }
        }

        /// <summary>
        /// Method FixPath
        /// </summary>
        /// <param name="path">path</param>
        /// <returns>path</returns>
        private string FixPath(string path)
        {
            // Only paths with no colon anywhere are rebuilt, with ":\" inserted after the first
            // segment. Example: "C\Program Files\App\app.exe" splits into four parts.
            // Path.Combine("", "C") gives "C", which becomes "C:\" before part 1, and the result
            // is "C:\Program Files\App\app.exe". A path without backslashes comes back as its
            // single segment.
            if (path.IndexOf(':') == -1)
            {
                string[] parts = path.Split('\\');
                string output = "";
                for (int i = 0; i < parts.Length; i++)
                {
                    if (i == 1 && !LORRILIA.Core.Helper.StringHelper.Equals(parts[1], ":"))
                    {
                        output += ":\\";
                    }
                    output = System.IO.Path.Combine(output, parts[i]);
                }
                return output;
            }
            return path;
        }

        #endregion Protected Methods
    }
}
