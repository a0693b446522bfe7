/*
 * Collects battery data for the machine and turns it into per-battery alerts and return codes.
 * GetInfo uses FPSMBiosMonitorBusiness to pick a hardware family, then reads batteries through one
 * of two data interfaces. The Idea interface offers either a status-code bitmask or a bundled DLL
 * combined with WMI IDs, and the Think interface offers per-slot loads of slots 1 and 2. Each
 * BatteryInfo then gets an alert from GetAlert and a new-alert flag from comparing Ids with
 * StaticFields.AlertsXML, and only after that a return code from GetReturnCode, because GetAlert
 * can rewrite a battery's Condition and software flag. GetMainAlert picks the one alert to
 * surface, and PopulateBatteryWarrantyFromCache fills warranty fields from cached settings. Failed
 * reads are mostly passed to ErrorHandler and leave placeholder BatteryInfo entries in the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using LORRILIA.Core;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Diagnostic.DataInterface;
using LORRILIA.Modules.Diagnostic.Entity;
using LORRILIA.Modules.Diagnostic.Enumeration;
using StatusEnum = LORRILIA.Modules.Diagnostic.Enumeration.BatteryStatusEnum;

namespace LORRILIA.Modules.Diagnostic.Business
{
    /// <summary>
    /// Monitor whose result is a list of BatteryInfo, holding one entry per reported slot or a
    /// single placeholder entry when nothing usable is read. The overrides below supply the base
    /// class with a lock object, a flag, the info list and the main alert.
    /// </summary>
    internal class BatteryMonitorBusiness: MonitorAlertBusiness<List<BatteryInfo>>
    {
        #region Variables

        /// <summary>
        /// Appended to the Think install directory in LoadFromThinkData to form the SoftwarePath
        /// stored on each battery.
        /// </summary>
        private const string POWER_MANAGEMENT_EXECUTABLE_FILE = "PWMUI.EXE";
        /// <summary>
        /// Health text that LoadFromThinkData compares with a plain != to skip loading details, and
        /// that ConvertBatteryCondition also maps to Not_Installed.
        /// </summary>
        private const string NOT_INSTALLED = "NOT INSTALLED";
        private const string NOT_DETERMINED = "Not determined";
        private const string INVALID = "Invalid";
        /// <summary>
        /// Message tokens that PopulateBatteryWarrantyFromCache writes to BatteryWarrantyMessage.
        /// The barcode one is used when the cached and battery barcodes differ, and the battery one
        /// when either barcode is missing.
        /// </summary>
        private const string BATTERY_WARRANTY_NOT_FOUND_BARCODE = "BatteryWarrantyNotFoundBarcode";
        private const string BATTERY_WARRANTY_NOT_FOUND_BATTERY = "BatteryWarrantyNotFoundBattery";
        /// <summary>
        /// The lock of this class
        /// </summary>
        private static object batteryLock = new Object();

        #endregion

        #region Constructor

        public BatteryMonitorBusiness(IDataFactory dataFactory)
            : base(dataFactory)
        { }

        #endregion

        /// <summary>
        /// Hands the static lock to the base class, so every BatteryMonitorBusiness instance shares
        /// one lock object.
        /// </summary>
        protected override object GetMyLock()
        {
            return batteryLock;
        }

        /// <summary>
        /// Returns false unconditionally. GetReturnCode calls base.IsValid(), not this override,
        /// when deciding on DISABLED_BY_ADMINISTRATOR.
        /// </summary>
        public override bool IsValid()
        {
            return false;
        }

        /// <summary>
        /// Builds one alert per battery, keyed by slot number, so slot 1 gives the Id
        /// "BatteryAlertSlot1". Returns null when no branch sets a Description. That is always the
        /// case for Not_Installed, and for Good or Normal once the software and IsEvritraBattery
        /// checks pass.
        /// </summary>
        public Alert GetAlert(BatteryInfo battery)
        {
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

            // The two checks below outrank the condition switch. A battery without the software
            // reports that first, even if it is also not marked IsEvritraBattery. Both checks are
            // skipped for Not_Installed, so an empty slot never raises an alert.
            StatusEnum condition = battery.Condition;
            if (!battery.BatterySoftwareInstalled && condition != StatusEnum.Not_Installed)   // Power Manager is not installed.
            {
                alert.Type = "NonCritical";
                alert.Description = "BatterySoftwareNotInstalled";
            }
            else if (!battery.IsEvritraBattery && condition != StatusEnum.Not_Installed)  // Generic battery is installed.
            {
                alert.Type = "Critical";
                alert.Description = "BatteryAlertInvalid";
            }
            else
            {
                switch (condition)
                {
                    case StatusEnum.Good:
                    case StatusEnum.Normal:
                    case StatusEnum.Not_Installed:
                        break;
                    case StatusEnum.Poor:
                        alert.Type = "Critical";
                        alert.Description = "BatteryConditionValuePoor";
                        break;
                    case StatusEnum.Fair:
                        alert.Type = "NonCritical";
                        alert.Description = "BatteryConditionValueFair";
                        break;
                    case StatusEnum.Damage:
                        alert.Type = "Critical";
                        alert.Description = "BatteryConditionValueDamage";
                        break;
                    case StatusEnum.Weak:
                        alert.Type = "NonCritical";
                        alert.Description = "BatteryConditionValueWeak";
                        break;
                    case StatusEnum.Unauthorized:
                        alert.Type = "Critical";
                        alert.Description = "BatteryConditionValueUnauthorized";
                        break;
                    // Error is folded into Not_Determined on the battery itself, so GetReturnCode
                    // and later readers only ever see Not_Determined.
                    case StatusEnum.Not_Determined:
                    case StatusEnum.Error:
                        alert.Type = "NonCritical";
                        alert.Description = "BatteryNotDetermined";
                        battery.Condition = StatusEnum.Not_Determined;
                        break;
                    // Reached only when the battery is marked IsEvritraBattery and has the
                    // software, since otherwise one of the earlier branches fires first.
                    case StatusEnum.Invalid:
                        alert.Type = "Critical";
                        alert.Description = "BatteryAlertInvalid";
                        battery.Condition = StatusEnum.Invalid;
                        break;
                    // Any other value, including None, is treated as missing software. The battery
                    // is rewritten to Not_Installed with the software flag cleared, which
                    // GetReturnCode later turns into NO_BATTERY_INSTALLED plus
                    // PWR_MNGR_NOT_INSTALLED.
                    default:
                        alert.Type = "NonCritical";
                        alert.Description = "BatterySoftwareNotInstalled";
                        battery.BatterySoftwareInstalled = false;
                        battery.Condition = StatusEnum.Not_Installed;
                        break;
                }
            }
            if (string.IsNullOrEmpty(alert.Description))
            {
                return null;
            }
            else
            {
                return alert;
            }
        }

        /// <summary>
        /// Makes two passes over result. The first marks alerts as new when their Id has no match
        /// in alerts. The second picks the main alert, skipping any Id that has a matching entry
        /// with RemindMeType above -1. A Critical alert ends the search at once, while a
        /// NonCritical one is kept only if nothing is picked yet; so with slot 1 NonCritical and
        /// slot 2 Critical, slot 2 wins. A null alerts list leaves mainAlert null.
        /// </summary>
        public override Alert GetMainAlert(List<Alert> alerts, List<BatteryInfo> result)
        {
            Alert mainAlert = null;

            foreach (BatteryInfo batteryInfo in result)
            {
                if (batteryInfo.Alert != null && alerts != null)
                {
                    if (!alerts.Any(a => StringHelper.Equals(a.Id, batteryInfo.Alert.Id)))
                    {
                        batteryInfo.Alert.IsNewAlert = true;
                    }
                }
            }

            foreach (BatteryInfo batteryInfo in result)
            {
                if (batteryInfo.Alert != null && alerts != null)
                {
                    if (!alerts.Any(a => a.RemindMeType > -1 && StringHelper.Equals(a.Id, batteryInfo.Alert.Id)))
                    {
                        if (batteryInfo.Alert.Type == "Critical")
                        {
                            mainAlert = batteryInfo.Alert;
                            break;
                        }
                        else if (batteryInfo.Alert.Type == "NonCritical" && mainAlert == null)
                        {
                            mainAlert = batteryInfo.Alert;
                        }
                    }
                }
            }

            return mainAlert;
        }


        public override CustomFlags GetFlag()
        {
            return CustomFlags.System_ShowBattery;
        }

        protected override List<BatteryInfo> GetInfo()
        {
            List<BatteryInfo> listResult = new List<BatteryInfo>();

            // The family checks are exclusive in order. A machine matching neither leaves the list
            // empty, so no alerts or return codes are produced.
            FPSMBiosMonitorBusiness fpsData = new FPSMBiosMonitorBusiness(DataFactory);

            if (fpsData.IsIdeaFamily())
            {
                listResult.AddRange(GetIdeaBatteryInfo());
            }
            else if (fpsData.IsThinkFamily())
            {
                listResult.AddRange(GetThinkBatteryInfo());
            }

            // Same Id comparison as in GetMainAlert: a battery whose alert Id is not among the
            // stored alerts gets IsNewAlert set.
            List<Alert> alerts = StaticFields.AlertsXML;
            foreach (BatteryInfo battery in listResult)
            {
                // GetAlert must run before GetReturnCode, because it can rewrite Condition and
                // BatterySoftwareInstalled and the return code is derived from those rewritten
                // values.
                battery.Alert = GetAlert(battery);

                if (battery.Alert != null && alerts != null)
                {
                    if (!alerts.Any(a => StringHelper.Equals(a.Id, battery.Alert.Id)))
                    {
                        battery.Alert.IsNewAlert = true;
                    }
                }
            }

            GetReturnCode(listResult);

            return listResult;
        }

        /// <summary>
        /// Gets return code's battery
        /// </summary>
        /// <param name="batteryInfoList">Battery Info</param>
        private void GetReturnCode(List<BatteryInfo> batteryInfoList)
        {
            // Builds each battery's ReturnCode as a combination of flag bits taken from Condition,
            // IsEvritraBattery, the software flag and the base validity check.
            Logger.getInstance().info("Battery count ", batteryInfoList.Count);
            if (batteryInfoList.Count > 0)
            {
                FPSMBiosMonitorBusiness fpsData = new FPSMBiosMonitorBusiness(DataFactory);

                foreach (BatteryInfo battery in batteryInfoList)
                {
                    // Not_Installed assigns the code outright instead of OR-ing, which replaces
                    // any earlier bits. It also clears IsEvritraBattery and IsRemovable on the
                    // placeholder.
                    if (battery.Condition == StatusEnum.Not_Installed)
                    {
                        battery.ReturnCode = BatteryInfo.BatteryReturnCodesEnum.NO_BATTERY_INSTALLED;
                        battery.IsEvritraBattery = false;
                        battery.IsRemovable = false;
                    }
                    else
                    {
                        if (!battery.IsEvritraBattery)
                        {
                            battery.ReturnCode |= BatteryInfo.BatteryReturnCodesEnum.GENERIC_BATTERY_INSTALLED;
                        }
                    }

                    // The software flag is OR-ed for every battery, so a Not_Installed placeholder
                    // without the software carries NO_BATTERY_INSTALLED | PWR_MNGR_NOT_INSTALLED.
                    if (!battery.BatterySoftwareInstalled)
                    {
                        battery.ReturnCode |= BatteryInfo.BatteryReturnCodesEnum.PWR_MNGR_NOT_INSTALLED;
                    }

                    if (!base.IsValid())
                    {
                        battery.ReturnCode |= BatteryInfo.BatteryReturnCodesEnum.DISABLED_BY_ADMINISTRATOR;
                    }

                    // The AND with the mask from UtilsEnum runs after all flags are set, so any
                    // bit outside that mask is cleared, whichever step set it.
                    battery.ReturnCode &= (BatteryInfo.BatteryReturnCodesEnum)UtilsEnum.LORRILIA_API_REVERSE_INVALID;

                    Logger.getInstance().info("Battery ID#", battery.ID, "return  code:", battery.ReturnCode, "condition:", battery.Condition);
                }
            }
        }

        /// <summary>
        /// Falls back through several sources. A null data interface yields one default
        /// BatteryInfo. A non-empty path from GetEnergyManagerPath switches to the bitmask route in
        /// GetIdeaEM9BatteryInfo. Otherwise the 64- or 32-bit software path decides between a
        /// not-installed placeholder and loading through the bundled DLL.
        /// </summary>
        public List<BatteryInfo> GetIdeaBatteryInfo()
        {
            List<BatteryInfo> listResult = new List<BatteryInfo>();
            BatteryInfo battery = new BatteryInfo();

            IBatteryIdeaData ideaData = ErrorHandler.getInstance().TryExecute<IBatteryIdeaData>(DataFactory.GetIdeaBatteryData);

            if (ideaData == null)
            {
                listResult.Add(battery);
                return listResult;
            }

            // Both lookups go through TryExecute, with false and "" given as fallback values, so
            // the bitness and path checks below work on those values when the call does not return
            // normally.
            bool is64Bits = ErrorHandler.getInstance().TryExecute(() => { return new MachineMonitorBusiness(DataFactory).Is64Bits(); }, false);
            String path = ErrorHandler.getInstance().TryExecute<string>(() => { return ideaData.GetEnergyManagerPath(is64Bits); }, "");

            if (!string.IsNullOrEmpty(path))
            {
                return GetIdeaEM9BatteryInfo(path, ideaData);
            }

            if (is64Bits)
            {
                path = ErrorHandler.getInstance().TryExecute<string>(ideaData.Get64BitPath, "");
            }
            else
            {
                path = ErrorHandler.getInstance().TryExecute<string>(ideaData.Get32BitPath, "");
            }

            // An empty path ends with one battery that differs from the defaults only in
            // BatterySoftwareInstalled = false.
            if (String.IsNullOrEmpty(path))
            {
                battery.BatterySoftwareInstalled = false;
                listResult.Add(battery);
            }
            else
            {
                // FixPath restores a missing drive colon before GetBatterySoftwarePath tries the
                // alternate executable name beside it.
                path = FixPath(path);
                path = GetBatterySoftwarePath(path);
                String batterySoftwareDLL = GetBatterySoftwareDLLPath();

                // When the DLL is absent, the default BatteryInfo is returned without touching
                // BatterySoftwareInstalled, unlike the empty-path branch.
                if (ideaData.CheckDllPathExists(batterySoftwareDLL))
                {
                    try
                    {
                        BatteryInfomation batteryInformation = ideaData.LoadBatteryFromSoftwareDLL(batterySoftwareDLL);

                        battery.BatterySoftwareInstalled = true;
                        battery.SoftwarePath = path;
                        // The IsRemovable and IsEvritraBattery values passed here are still the
                        // defaults of the fresh BatteryInfo, since nothing above sets them.
                        listResult.AddRange(LoadBatteryFromWMI(batteryInformation, battery.SoftwarePath, battery.BatterySoftwareInstalled,
                                                            battery.IsRemovable, battery.IsEvritraBattery, ideaData));

                    }
                    catch (Exception e)
                    {
                        // A failure discards the partly filled battery and returns a fresh default
                        // one, after handing the exception to ErrorHandler.
                        battery = new BatteryInfo();
                        listResult.Add(battery);
                        ErrorHandler.getInstance().Handle(e);
                    }
                }
                else
                {
                    listResult.Add(battery);
                }

            }

            return listResult;
        }

        /// <summary>
        /// Reads one status bitmask and splits it into up to two slots. The primary slot uses bits
        /// 128, 256 and 8, the secondary uses 1024, 8192 and 16, and bit 16384 gates the second
        /// slot. For example, statuscode 16512 (128 | 16384) gives slot 1 Unauthorized and slot 2
        /// Normal, and both are listed. If the WMI count is positive but neither slot passes the
        /// checks, the list is empty.
        /// </summary>
        public List<BatteryInfo> GetIdeaEM9BatteryInfo(string softwarePath, IBatteryIdeaData ideaData)
        {
            List<BatteryInfo> listResult = new List<BatteryInfo>();
            BatteryInfo primaryBattery = new BatteryInfo();

            // This API to Get "Idea EM 9" Battery status code (Primary or Secondary)
            Int64 statuscode = 0;
            bool is64Bits = new MachineMonitorBusiness(DataFactory).Is64Bits();

            // A count of 0, which is also the TryExecute fallback, takes the else branch and
            // reports one Not_Installed battery.
            int noOfBatteries = ErrorHandler.getInstance().TryExecute<int>(ideaData.CheckBatteryCountFromWMI, 0);
            if (noOfBatteries > 0)
            {
                // With the fallback status 0, both slots read as Normal, slot 1 is listed, and
                // slot 2 is not, because bit 16384 is clear.
                statuscode = ErrorHandler.getInstance().TryExecute<long>(() => ideaData.GetIdeaEM9BatteryStatus(is64Bits), 0L);
                primaryBattery.Condition = GetPrimaryBatteryStatus(statuscode);
                primaryBattery.BatterySlotNumber = 1;

                BatteryInfo secondaryBattery = new BatteryInfo();
                secondaryBattery.Condition = GetSecondaryBatteryStatus(statuscode);
                secondaryBattery.BatterySlotNumber = 2;

                if (isValidInstalledBattery(statuscode, 1))
                {
                    listResult.Add(primaryBattery);
                }


                if (HasSecondBattery(statuscode) && isValidInstalledBattery(statuscode, 2))
                {
                    listResult.Add(secondaryBattery);
                }
            }
            else
            {
                primaryBattery.Condition = StatusEnum.Not_Installed;
                listResult.Add(primaryBattery);
            }

            // Every listed battery is marked as having the software, since this route is taken
            // only when GetEnergyManagerPath gave a path. BarCodingNumber is not assigned on this
            // route before the warranty step.
            foreach (BatteryInfo battery in listResult)
            {
                battery.SoftwarePath = softwarePath;
                PopulateBatteryWarrantyFromCache(battery);
                battery.BatterySoftwareInstalled = true;
            }

            return listResult;
        }

        /// <summary>
        /// A slot is rejected only when both its Unauthorized bit and its Weak bit are set. For
        /// slot 1, 384 (128 | 256) gives false, while 128 alone gives true. Any slot number other
        /// than 1 uses the secondary bits.
        /// </summary>
        private bool isValidInstalledBattery(Int64 statuscode, int batterySlot)
        {

            if (batterySlot == 1)
            {
                return (((statuscode & 128) != 128) || ((statuscode & 256) != 256));
            }
            else
            {
                return (((statuscode & 1024) != 1024) || ((statuscode & 8192) != 8192));
            }
        }

        /// <summary>
        /// This API would get the status of Primary battery
        /// </summary>
        public StatusEnum GetPrimaryBatteryStatus(Int64 statusCode)
        {
            // Bits are tested in priority order 128, 256, 8, so 264 (256 | 8) yields Weak rather
            // than Damage. The initial None is overwritten on every branch, so None is never
            // returned.
            StatusEnum batterystatus = StatusEnum.None;

            if ((statusCode & 128) == 128)
            {
                batterystatus = StatusEnum.Unauthorized;
            }
            else if ((statusCode & 256) == 256)
            {
                batterystatus = StatusEnum.Weak;
            }
            else if ((statusCode & 8) == 8)
            {
                batterystatus = StatusEnum.Damage;
            }
            else
            {
                batterystatus = StatusEnum.Normal;
            }

            return batterystatus;
        }

        /// <summary>
        /// This API would get the status of Secondary battery.
        /// </summary>
        public StatusEnum GetSecondaryBatteryStatus(Int64 statusCode)
        {
            // Same priority scheme as the primary slot, using bits 1024, 8192 and 16; for example,
            // 8208 (8192 | 16) yields Weak.
            StatusEnum batterystatus = StatusEnum.None;

            if ((statusCode & 1024) == 1024)
            {
                batterystatus = StatusEnum.Unauthorized;
            }
            else if ((statusCode & 8192) == 8192)
            {
                batterystatus = StatusEnum.Weak;
            }
            else if ((statusCode & 16) == 16)
            {
                batterystatus = StatusEnum.Damage;
            }
            else
            {
                batterystatus = StatusEnum.Normal;
            }

            return batterystatus;
        }

        /// <summary>
        /// This API would get a flag if the battery has secondary battery
        /// </summary>
        public bool HasSecondBattery(Int64 statusCode)
        {
            // Only bit 16384 is tested; the secondary condition bits do not affect the result.
            return (statusCode & 16384) == 16384;
        }

        /// <summary>
        /// When at least one battery is counted and the install path is present, slots 1 and 2 are
        /// both queried, and IsBatteryValid drops those reporting no battery. A zero count,
        /// including the TryExecute fallback of 0, yields one Not_Installed battery. A missing
        /// install path yields one Not_Determined battery with the software flag cleared.
        /// </summary>
        public List<BatteryInfo> GetThinkBatteryInfo()
        {
            List<BatteryInfo> listResult = new List<BatteryInfo>();

            int batteryCount = ErrorHandler.getInstance().TryExecute<int>(DataFactory.GetThinkBatteryData().CheckBatteryCountFromWMI, 0);
            Logger.getInstance().info("GetThinkBatteryInfo:: Number of installed batteries: " + batteryCount.ToString());

            if (batteryCount > 0)
            {
                if (isThinkBatterySoftwareInstalled())
                {
                    BatteryInfo primaryBattery = LoadFromThinkData(1);
                    BatteryInfo secondaryBattery = LoadFromThinkData(2);

                    if (IsBatteryValid(primaryBattery, 1))
                    {
                        Logger.getInstance().info("GetThinkBatteryInfo:: 1st battery slot is valid");
                        listResult.Add(primaryBattery);
                    }

                    if (IsBatteryValid(secondaryBattery, 2))
                    {
                        Logger.getInstance().info("GetThinkBatteryInfo:: 2nd battery slot is valid");
                        listResult.Add(secondaryBattery);
                    }
                }
                else
                {
                    BatteryInfo primaryBattery = new BatteryInfo();
                    primaryBattery.BatterySoftwareInstalled = false;
                    primaryBattery.Condition = StatusEnum.Not_Determined;
                    listResult.Add(primaryBattery);
                }
            }
            else
            {
                BatteryInfo battery = new BatteryInfo();
                battery.Condition = StatusEnum.Not_Installed;
                listResult.Add(battery);
            }

            return listResult;
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the test reads as Not_Installed, or Error in a
        /// slot other than 1, or None. So slot 1 with Error is kept, while slot 2 with Error is
        /// dropped.
        /// </summary>
        private bool IsBatteryValid(BatteryInfo battery, uint batterySlotNumber)
        {
            bool isValid = true;

            if (battery.Condition.Equals(StatusEnum.Not_Installed) ||
                (battery.Condition.Equals(StatusEnum.Error) && batterySlotNumber != 1 ||
                battery.Condition.Equals(StatusEnum.None)))
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Unlike IsPowerManagerInstalled, this calls GetPwrMgrInstallPath directly rather than
        /// through ErrorHandler.
        /// </summary>
        private bool isThinkBatterySoftwareInstalled()
        {
            String thinkAppPath = DataFactory.GetThinkBatteryData().GetPwrMgrInstallPath();
            return !(String.IsNullOrEmpty(thinkAppPath));
        }

        /// <summary>
        /// Produces one BatteryInfo for a slot. LoadBatteryInfo receives the slot number, while the
        /// getters called after it take no slot argument, so it has to be called before them.
        /// </summary>
        private BatteryInfo LoadFromThinkData(uint batterySlotNumber)
        {
            BatteryInfo battery = new BatteryInfo();
            String strAPP = "";

            Logger.getInstance().info("Checking battery slot ", batterySlotNumber);

            try
            {
                IBatteryThinkData thinkData = DataFactory.GetThinkBatteryData();
                strAPP = thinkData.GetPwrMgrInstallPath();
                int returnCode = -1;

                // The path is read again here even though GetThinkBatteryInfo checked it. An empty
                // result still leaves a default battery with the software flag cleared.
                if (string.IsNullOrEmpty(strAPP))
                {
                    Logger.getInstance().info("Think app path is null/empty");
                    battery.BatterySoftwareInstalled = false;
                }
                else
                {
                    Logger.getInstance().info("Think app path: ", strAPP);

                    strAPP = Path.Combine(strAPP, POWER_MANAGEMENT_EXECUTABLE_FILE);

                    //***********************************************
                    // LoadBatteryInfo value is equal to Return values:
                    //      0 = Success
                    //      1 = Battery is defective or Not installed battery
                    //      2 = Battery has gone bad and requires replacing
                    //      3 = Unknown problem with battery
                    //      4 = battery is a non-supported type
                    //      5 = Computer does not have that battery
                    //      6 = No battery in selected bay
                    //      7 = Out of specification battery attached
                    //      8 = No Battery Information Available
                    //***********************************************
                    returnCode = thinkData.LoadBatteryInfo(batterySlotNumber);

                    Logger.getInstance().info("Think Battery Return code: ", returnCode);

                    battery.SoftwarePath = strAPP;
                    battery.BatterySoftwareInstalled = true;

                    // Code 0 takes its condition from the health text, 5 becomes Not_Installed
                    // (later dropped by IsBatteryValid), 7 becomes Error (kept only for slot 1),
                    // and every other code becomes Not_Determined.
                    switch (returnCode)
                    {
                        case 0:  //Success - battery is fine
                            string conditionText = thinkData.GetHealth();
                            StatusEnum condition = ConvertBatteryCondition(conditionText);
                            battery.Condition = condition;

                            // Details are loaded unless the health text is exactly the
                            // NOT_INSTALLED constant.
                            if (conditionText != NOT_INSTALLED)
                            {
                                battery.BarCodingNumber = thinkData.GetBarCode();
                                // ID joins barcode, name and slot number, so barcode "B1", name
                                // "N" and slot 2 give "B1N2".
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
                                battery.ManufactureDate = Util.GetFormattedDate(thinkData.GetManufactureDate());
                                battery.FirstUsedDate = Util.GetFormattedDate(thinkData.GetFirstUsedDate());
                                battery.SerialNumber = thinkData.GetSerialNumber();
                                // The value from GetCondition is cast to int and then to
                                // PWMConditionEnum, so its numeric value is taken as that enum's
                                // member.
                                battery.PWMCondition = (PWMConditionEnum)(int)thinkData.GetCondition();
                                battery.Wattage = thinkData.GetWattage();
                                // Warranty data is filled before the Invalid override below, so a
                                // battery not marked IsEvritraBattery still gets warranty fields.
                                PopulateBatteryWarrantyFromCache(battery);

                                // The health-based condition is replaced by Invalid, which
                                // GetAlert reports as Critical because the software flag is
                                // already set on this path.
                                if (!battery.IsEvritraBattery)
                                {
                                    battery.Condition = StatusEnum.Invalid;
                                }
                            }

                            break;

                        case 5: // Computer doesn't have this battery
                            {
                                battery.Condition = StatusEnum.Not_Installed;
                                break;
                            }
                        case 7://Out of specification
                            {
                                battery.Condition = StatusEnum.Error;
                                break;
                            }
                        case 6: //No battery - Not installed.
                        case 1: // Battery is invalid or defective
                        case 2: // The battery needs replacing
                        case 3:
                        case 4:
                        case 8:
                        default:
                            {
                                battery.Condition = StatusEnum.Not_Determined;
                                break;
                            }
                    }
                }
            }
            catch (Exception e)
            {
                // On any exception the slot becomes Not_Determined. Fields set before the throw,
                // such as BatterySoftwareInstalled, keep their values.
                battery.SoftwarePath = strAPP;
                battery.Condition = StatusEnum.Not_Determined;
                ErrorHandler.getInstance().Handle(e);
            }

            return battery;
        }

        /// <summary>
        /// Compares the battery with the barcode and warranty date cached in settings. Any
        /// non-empty cached barcode sets ValidWarranty, even on a mismatch. OriginalBattery needs
        /// the cached barcode to end with the battery's barcode, ignoring case, so cached "XYZ123"
        /// matches battery "z123".
        /// </summary>
        private void PopulateBatteryWarrantyFromCache(BatteryInfo battery)
        {
            try
            {
                SettingsInfo settingsInfo = new SettingsMonitorBusiness(DataFactory).GetInformation();
                string warrantyEndDate = settingsInfo.BatteryWarrantyDate;
                string batteryBarCode = settingsInfo.BatteryBarCode;

                if (!string.IsNullOrEmpty(batteryBarCode))
                {
                    battery.ValidWarranty = true;

                    if (string.IsNullOrEmpty(battery.BarCodingNumber))
                    {
                        battery.BatteryWarrantyMessage = BATTERY_WARRANTY_NOT_FOUND_BATTERY; //"No battery found"
                    }
                    else
                    {
                        if (batteryBarCode.EndsWith(battery.BarCodingNumber, StringComparison.InvariantCultureIgnoreCase))
                        {
                            battery.OriginalBattery = true;
                        }
                        else
                        {
                            battery.BatteryWarrantyMessage = BATTERY_WARRANTY_NOT_FOUND_BARCODE; //"No match barcode"
                        }
                    }
                }
                else
                {
                    battery.BatteryWarrantyMessage = BATTERY_WARRANTY_NOT_FOUND_BATTERY; //"No battery found"
                }

                // The warranty date is formatted independently of the barcode outcome, so it is
                // set even when no barcode is cached.
                if (!string.IsNullOrEmpty(warrantyEndDate))
                {
                    battery.Warranty = Util.GetFormattedDate(warrantyEndDate);
                }
            }
            catch (Exception e)
            {
                // A failure while reading settings leaves whatever warranty fields were already
                // written.
                ErrorHandler.getInstance().Handle(e);
            }
        }

        /// <summary>
        /// Gets if the Power Manager is installed.
        /// </summary>
        private bool IsPowerManagerInstalled(IBatteryThinkData thinkData)
        {
            // TryExecute is given "" as its fallback, so this check treats that fallback the same
            // way as an empty install path.
            String strAPP = ErrorHandler.getInstance().TryExecute<string>(thinkData.GetPwrMgrInstallPath, "");
            bool isInstalled = !string.IsNullOrEmpty(strAPP);

            return isInstalled;
        }

        /// <summary>
        /// Gets if the Energy Manager is installed.
        /// </summary>
        public bool IsEnergyManagerInstalled()
        {
            // Repeats the first lookups of GetIdeaBatteryInfo, so a true result corresponds to
            // that method taking the GetIdeaEM9BatteryInfo route.
            IBatteryIdeaData ideaData = ErrorHandler.getInstance().TryExecute<IBatteryIdeaData>(DataFactory.GetIdeaBatteryData);
            bool is64Bits = ErrorHandler.getInstance().TryExecute(() => { return new MachineMonitorBusiness(DataFactory).Is64Bits(); }, false);
            String path = ErrorHandler.getInstance().TryExecute<string>(() => { return ideaData.GetEnergyManagerPath(is64Bits); }, "");

            bool isInstalled = !string.IsNullOrEmpty(path);

            return isInstalled;
        }

        /// <summary>
        /// Swaps the executable name using String.Replace, which is ordinal and case-sensitive, so
        /// "...\Energy Management.exe" becomes "...\Open EnergyManagement.exe". The variant is
        /// returned only if that file exists. Otherwise the input comes back unchanged, including
        /// when the name was not in it.
        /// </summary>
        private string GetBatterySoftwarePath(string strAPP)
        {
            string path = strAPP.Replace(@"Energy Management.exe", @"Open EnergyManagement.exe");
            DirectoryInfo dir = new DirectoryInfo(path);
            if (File.Exists(dir.FullName))
            {
                return path;
            }

            return strAPP;
        }

        /// <summary>
        /// This method would convert from a string to the StatusEnum
        /// </summary>
        /// <param name="condition">String with value Red, Yellow or Green.</param>
        private StatusEnum ConvertBatteryCondition(string condition)
        {
            // Any text other than the ones listed below ends as Not_Determined.
            if (StringHelper.Equals(condition, "RED"))
            {
                return StatusEnum.Poor;
            }
            else if (StringHelper.Equals(condition, "YELLOW"))
            {
                return StatusEnum.Fair;
            }
            else if (StringHelper.Equals(condition, "GREEN"))
            {
                return StatusEnum.Good;
            }
            else if (StringHelper.Equals(condition, "NOTINSTALLED") || StringHelper.Equals(condition, NOT_INSTALLED))
            {
                return StatusEnum.Not_Installed;
            }
            else  //For case Not determined
            {
                return StatusEnum.Not_Determined;
            }
        }

        /// <summary>
        /// Picks the 64- or 32-bit copy of the DLL under Util.LORRILIAAppPath, matching the bitness
        /// reported by MachineMonitorBusiness.
        /// </summary>
        private string GetBatterySoftwareDLLPath()
        {
            string LORRILIAAppPath = Util.LORRILIAAppPath;
            if (new MachineMonitorBusiness(DataFactory).Is64Bits())
            {
                LORRILIAAppPath = System.IO.Path.Combine(LORRILIAAppPath, @"Battery\64\EvritraEmExpandedAPI.dll");
            }
            else
            {
                LORRILIAAppPath = System.IO.Path.Combine(LORRILIAAppPath, @"Battery\32\EvritraEmExpandedAPI.dll");
            }

            return LORRILIAAppPath;
        }

        /// <summary>
        /// Creates one battery per ID from GetBatteryDataFromWmi, numbering slots 1, 2, ... in
        /// enumeration order. Every battery gets the same condition from the single
        /// batteryInformation record. BAT_FAILURE is checked before MAIN_BAT_BAD, so with both set
        /// the condition is Fair, not Poor.
        /// </summary>
        private List<BatteryInfo> LoadBatteryFromWMI(BatteryInfomation batteryInformation, string softwarePath
        , bool batterySoftwareInstalled, bool isRemovable, bool isEvritraBattery, IBatteryIdeaData ideaData)
        {
            List<BatteryInfo> listResult = new List<BatteryInfo>();

            try
            {
                BatteryInfo battery;
                int i = 0;
                bool oneIteration = true;
                IEnumerable<string> uniqueIDs = ideaData.GetBatteryDataFromWmi();

                foreach (string id in uniqueIDs)
                {
                    oneIteration = false;
                    battery = new BatteryInfo();

                    i++;
                    battery.BatterySlotNumber = (uint)i;
                    battery.ID = id;
                    // An empty BarCodingNumber means the warranty step can never mark this battery
                    // as original.
                    battery.BarCodingNumber = "";

                    if (batteryInformation.BAT_FAILURE)
                    {
                        battery.Condition = StatusEnum.Fair;
                    }
                    else if (batteryInformation.MAIN_BAT_BAD)
                    {
                        battery.Condition = StatusEnum.Poor;
                    }
                    else
                    {
                        battery.Condition = StatusEnum.Good;
                    }

                    battery.SoftwarePath = softwarePath;
                    battery.BatterySoftwareInstalled = batterySoftwareInstalled;
                    // ValidWarranty is reset here, but the warranty step sets it back to true
                    // whenever a barcode is cached.
                    battery.ValidWarranty = false;
                    battery.OriginalBattery = false;
                    battery.IsEvritraBattery = !batteryInformation.ILLEGAL_BAT;
                    battery.IsRemovable = isRemovable;
                    PopulateBatteryWarrantyFromCache(battery);

                    // Invalid replaces the condition only when the software flag is set; otherwise
                    // the flag-based condition stands.
                    if (!battery.IsEvritraBattery)
                    {
                        if (batterySoftwareInstalled)
                        {
                            battery.Condition = StatusEnum.Invalid;
                        }
                    }

                    listResult.Add(battery);
                }

                // A Not_Installed placeholder is added only when WMI listed no IDs and every flag
                // in IsEmptyBatteryInformation is false. No IDs with some flag set returns an
                // empty list.
                if (oneIteration && IsEmptyBatteryInformation(batteryInformation))
                {
                    battery = new BatteryInfo();
                    battery.Condition = StatusEnum.Not_Installed;
                    battery.SoftwarePath = softwarePath;

                    battery.BatterySoftwareInstalled = batterySoftwareInstalled;
                    listResult.Add(battery);
                }
            }
            catch (Exception e)
            {
                // An exception mid-loop keeps the batteries already added and returns them.
                ErrorHandler.getInstance().Handle(e);
            }

            return listResult;
        }

        private bool IsEmptyBatteryInformation(BatteryInfomation batteryInformation)
        {
            // True only when all eight flags read here are false.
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
        /// Check each PowerManagerPath to verify format X\\Program files\\... to C:\\Program Files\\...
        /// </summary>
        [Obsolete]
        public static void WorkarroundPathSoftware(List<Dictionary<string, string>> list)
        {
            // Rewrites each dictionary's PowerManagerPath in place when it lacks a colon,
            // rebuilding it the same way as FixPath. Dictionaries without that key are left
            // unchanged.
            foreach (Dictionary<string, string> battery in list)
            {
                string path = string.Empty;
                string pathToWorkaround = string.Empty;
                if (battery.TryGetValue("PowerManagerPath", out pathToWorkaround))
                {
                    // For "C\Program Files\App", the loop builds "C", appends ":\" at the second
                    // segment, then combines "Program Files" and "App" into "C:\Program
                    // Files\App".
                    if (pathToWorkaround.IndexOf(':') == -1)
                    {
                        string[] splitPath = pathToWorkaround.Split(new char[] { '\\' });
                        for (int indexPath = 0; indexPath < splitPath.Length; indexPath++)
                        {
                            if (indexPath == 1 && !StringHelper.Equals(splitPath[1], ":"))
                            {
                                path += ":" + "\\";
                            }

                            path = Path.Combine(path, splitPath[indexPath]);
                        }

                        battery["PowerManagerPath"] = path;
                    }
                    else
                    {
                        path = pathToWorkaround;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts ":\" after the first backslash-separated segment when the path has no colon, so
        /// "C\Program Files\App" comes back as "C:\Program Files\App". A path containing a colon
        /// anywhere, or made of a single segment, is returned as given. GetIdeaBatteryInfo calls
        /// this only after ruling out a null or empty path.
        /// </summary>
        private String FixPath(String path)
        {
            if (path.IndexOf(':') == -1)
            {
                String[] splitPath = path.Split(new char[] { '\\' });

                String resultPath = "";

                for (int indexPath = 0; indexPath < splitPath.Length; indexPath++)
                {
                    if (indexPath == 1 && !StringHelper.Equals(splitPath[1], ":"))
                    {
                        resultPath += ":" + "\\";
                    }

                    resultPath = Path.Combine(resultPath, splitPath[indexPath]);
                }

                return resultPath;
            }
            else
            {
                return path;
            }
        }
    }
}
