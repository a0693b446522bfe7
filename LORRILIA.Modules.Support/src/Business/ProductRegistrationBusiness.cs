/*
 * Works out the product registration state and drives the registration user interface.
 * GetInformation reads the registration date stored in settings. It looks the date up online by
 * serial number when connected and either forced or nothing parsable is stored, and writes a found
 * date back to settings. It then builds an alert with GetAlert and sets return-code flags with
 * GetReturnCode; both read the HTTP status the data object kept from the last online lookup, so
 * they must run after it. GetMainAlert filters that alert against known alerts, while RunMetroApp
 * and RunRegistrationTool launch an app or tool and fall back to the registration web page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Support.DataInterface;
using LORRILIA.Modules.Support.Entity;
using LORRILIA.Core.Alerts;
using Microsoft.Win32;
using LORRILIA.Core;
using LORRILIA.Modules.Support.Data;
using System.Diagnostics;

namespace LORRILIA.Modules.Support.Business {
    class ProductRegistrationBusiness : Business<ProductRegistrationInfo, IProductRegistrationData> {

        /// <summary>
        /// These constants are resource keys, not display text; CreateNonCriticalAlert puts them
        /// into Title and Description.
        /// </summary>
        private const String ALERT_TITLE = "ProductRegistrationAlertTitle";
        private const string NOT_REGISTERED_DESCRIPTION = "ProductRegistrationNotRegisteredAlert";
        private const string SERVER_OUT_DESCRIPTION = "ProductRegistrationServerOutAlert";
        private const string NOT_CONNECTED_DESCRIPTION = "ProductRegistrationNotConnectedAlert";

        /// <summary>
        /// When true, GetInformation asks the server even if a valid date is already stored, though
        /// it still needs an internet connection.
        /// </summary>
        public bool forced { get; set; }

        #region Constructor

        public ProductRegistrationBusiness()
            : base() {
            data = new ProductRegistrationData();
            this.forced = false;
        }

        public ProductRegistrationBusiness(IProductRegistrationData data)
            : base(data) {
        }

        public override CustomFlags GetFlag() {
            return CustomFlags.Support_ShowProductRegistration;
        }

        public override bool IsValid() {
            String currentLanguage = System.Globalization.CultureInfo.CurrentUICulture.ToString();
            bool isChineseLanguage = false;

            // Registration is offered only when the UI culture is none of the three Chinese
            // cultures listed, the base check passes and the settings flag
            // AlertProductRegistrationPerformance is set.
            switch (currentLanguage) {
                case "zh-CN":
                case "zh-HK":
                case "zh-TW":
                    isChineseLanguage = true;
                    break;
            }
            return !isChineseLanguage && base.IsValid() && (new SettingsMonitorBusiness(new DataFactory()).GetInformation(true).AlertProductRegistrationPerformance);
        }

        #endregion

        #region Alert

        public override Alert GetMainAlert(List<Alert> alerts, ProductRegistrationInfo result) {
            Alert productRegistrationAlert = null;

            if (result != null && result.Alert != null) {
                // The alert is marked new when no known alert shares its Id.
                if (alerts != null && !alerts.Any(a => StringHelper.Equals(a.Id, result.Alert.Id))) {
                    result.Alert.IsNewAlert = true;
                }

                // The alert is returned unless a known alert with the same Id has RemindMeType
                // above -1: a known entry with RemindMeType 0 suppresses it, one with -1 does not.
                // A null alerts list always gives null.
                if (alerts != null && !alerts.Any(a => a.RemindMeType > -1 && StringHelper.Equals(a.Id, result.Alert.Id))) {
                    productRegistrationAlert = result.Alert;
                }
            }

            return productRegistrationAlert;
        }

        #endregion

        #region Info

        public override ProductRegistrationInfo GetInformation() {
            InternetConnectionData internetConnectionData = new InternetConnectionData();
            ProductRegistrationInfo productRegistrationInfo = new ProductRegistrationInfo();

            productRegistrationInfo.Cached = false;
            productRegistrationInfo.isMetroAppInstalled = data.MetroAppInstaled();

            SettingsMonitorBusiness settingsMonitorBusiness = new SettingsMonitorBusiness(new DataFactory());

            productRegistrationInfo.RegistrationDate = settingsMonitorBusiness.GetInformation().ProductRegistrationDate;
            // A stored date that cannot be parsed counts as absent, which triggers the online
            // lookup below when connected.
            DateTime? registrationDate = Util.ConvertToDateDefaultCulture(productRegistrationInfo.RegistrationDate);
            if (internetConnectionData.IsConnectedToInternet() && (forced || !registrationDate.HasValue)) {
                try {
                    InitialValuesMonitorBusiness initialValuesMonitorBusiness = new InitialValuesMonitorBusiness(new DataFactory());
                    // The serial number is the lookup key; the data object also records this
                    // request's HTTP status for GetAlert and GetReturnCode.
                    string serialNumber = initialValuesMonitorBusiness.GetSerialNumber();
                    string onlineRegistrationDate = data.GetMachineRegistrationDate(serialNumber);
                    registrationDate = Util.ConvertToDateDefaultCulture(onlineRegistrationDate);
                    if (registrationDate.HasValue) {
                        // If the server returns nothing parsable, RegistrationDate keeps the
                        // settings string read above, and that string is written back below when
                        // non-empty.
                        productRegistrationInfo.RegistrationDate = Util.GetFormattedDate(registrationDate.Value);
                    }
                    // SUCCESS is set whenever the lookup did not throw, even if no date came back;
                    // GetReturnCode then ORs further flags onto it.
                    productRegistrationInfo.ReturnCode = ProductRegistrationInfo.ProductRegistrationEnum.SUCCESS;
                } catch (Exception e) {
                    ErrorHandler.getInstance().Handle(e);
                }

                // Only a non-empty date is saved, so an empty result never erases the stored
                // value.
                if (!String.IsNullOrEmpty(productRegistrationInfo.RegistrationDate)) {
                    settingsMonitorBusiness.SetSettingsValue("ProductRegistrationDate", productRegistrationInfo.RegistrationDate);
                }
            }
            else if (registrationDate.HasValue) {
                productRegistrationInfo.RegistrationDate = Util.GetFormattedDate(registrationDate.Value);
                // Cached marks a date taken from settings without asking the server.
                productRegistrationInfo.Cached = true;
            }

            // Offline with no parsable stored date, RegistrationDate still holds the raw settings
            // string, and GetAlert treats any non-empty string as registered.
            productRegistrationInfo.Alert = GetAlert(productRegistrationInfo);

            GetReturnCode(productRegistrationInfo, internetConnectionData);

            return productRegistrationInfo;
        }

        private void GetReturnCode(ProductRegistrationInfo productRegistrationInfo, InternetConnectionData internet) {
            // Each failing condition ORs in its own flag, so several can be reported at once on
            // top of whatever ReturnCode already holds.
            if (!internet.IsConnectedToInternet()) {
                productRegistrationInfo.ReturnCode |= ProductRegistrationInfo.ProductRegistrationEnum.NO_INTERNET_CONNECTION;
            }

            // The status comes from the last GetMachineRegistrationDate call on this data object;
            // if none ran, it is still the field's zero default and neither status flag is set.
            if ((data.GetOnlineRegisterResponseStatus() == System.Net.HttpStatusCode.RequestTimeout)) {
                productRegistrationInfo.ReturnCode |= ProductRegistrationInfo.ProductRegistrationEnum.REQUEST_TIMEOUT;
            }

            if ((data.GetOnlineRegisterResponseStatus() == System.Net.HttpStatusCode.ServiceUnavailable)) {
                productRegistrationInfo.ReturnCode |= ProductRegistrationInfo.ProductRegistrationEnum.SERVICE_UNAVAILABLE;
            }

            if (!(new FPSMBiosMonitorBusiness(new DataFactory()).IsEvritraMachine())) {
                productRegistrationInfo.ReturnCode |= ProductRegistrationInfo.ProductRegistrationEnum.NOT_A_EVRITRA_SYSTEM;
            }

            if (!base.IsValid()) {
                productRegistrationInfo.ReturnCode |= ProductRegistrationInfo.ProductRegistrationEnum.DISABLED_BY_ADMINISTRATOR;
            }

            // Masking with int.MaxValue keeps only the bits it has set, which clears the top
            // (sign) bit of a 32-bit value.
            productRegistrationInfo.ReturnCode &= (ProductRegistrationInfo.ProductRegistrationEnum)int.MaxValue;
        }

        protected Alert GetAlert(ProductRegistrationInfo info) {
            Alert productRegistrationAlert = null;

            // An alert is built only when no registration date is known. Even then, the settings
            // flag ProductRegistrationAlreadyRegistered suppresses it.
            if (String.IsNullOrEmpty(info.RegistrationDate)) {
                bool registrationDone = new SettingsMonitorBusiness(new DataFactory()).GetInformation(true).ProductRegistrationAlreadyRegistered;
                if (registrationDone) {
                    productRegistrationAlert = null;
                }
                else if (!data.IsConnectedToInternet()) {
                    productRegistrationAlert = CreateNonCriticalAlert(NOT_CONNECTED_DESCRIPTION);
                }
                else {
                    // ServiceUnavailable (503) gets the server-out text; any other status,
                    // including one never set, gets the not-registered text.
                    System.Net.HttpStatusCode httpStatusCode = data.GetOnlineRegisterResponseStatus();
                    if (httpStatusCode == System.Net.HttpStatusCode.ServiceUnavailable) {
                            productRegistrationAlert = CreateNonCriticalAlert(SERVER_OUT_DESCRIPTION);
                        } else {
                            productRegistrationAlert = CreateNonCriticalAlert(NOT_REGISTERED_DESCRIPTION);
                        }
                }
            }

            return productRegistrationAlert;
        }

        private Alert CreateNonCriticalAlert(string description) {
            // Every registration alert shares this Id, which is what GetMainAlert matches against
            // known alerts.
            return new Alert() {
                    Id = "ProductRegistrationPerformance",
                    Title = ALERT_TITLE,
                    Category = "ProductRegistrationPerformance",
                    Description =  description,
                    Type = "NonCritical",
                    Module = "productRegistrationScreen",
                    Menu = "support",
                    ImgToken = "productRegistrationAlert",
                    Ignored = false,
                    Visible = true
                };
        }

        #endregion

        #region Execute

        public void RunMetroApp() {
            bool runMetro = false;

            try {
                // A protocol counts as installed only if its key under HKEY_CLASSES_ROOT exists
                // and its default value is the matching "URL:..." string; the discovery protocol
                // is tried before the support one.
                using (RegistryKey appPath = Registry.ClassesRoot.OpenSubKey("evritra-metro-discovery")) {
                    if (appPath != null && StringHelper.Equals(appPath.GetValue("").ToString(), "URL:evritra-metro-discovery")) {
                        runMetro = true;
                        Util.RunApplication("evritra-metro-discovery:PARAM?section=Sections.Registration", null, true);
                    }
                }
                if (!runMetro) {
                    using (RegistryKey appPath = Registry.ClassesRoot.OpenSubKey("evritra-metro-support")) {
                        if (appPath != null && StringHelper.Equals(appPath.GetValue("").ToString(), "URL:evritra-metro-support")) {
                            runMetro = true;
                            Util.RunApplication("evritra-metro-support:PARAM?section=Sections.Registration", null, true);
                        }
                    }
                }
            } 
            catch (Exception e) {
                // A key without a default value makes ToString throw. The exception lands here,
                // skips any check still pending and leaves runMetro false, so the web page opens.
                ErrorHandler.getInstance().Handle(e);
            }

            if (!runMetro) {
                RunProductRegistrationWebSite();
            }
        }

        public void RunRegistrationTool() {
            string registrationLaunchFile = @"{0}\Lenovo Registration\EvritraReg.exe";
            
            String registryKey = "ProgramFilesDir";
            // A 32-bit result reads ProgramFilesDir; any other result reads the "(x86)" Program
            // Files value.
            if (GetCPUArchitecture() == CPUArchitecture.OS_32_Bits) {
                registryKey = "ProgramFilesDir";
            }
            else {
                registryKey = "ProgramFilesDir (x86)";
            }

            string programFilesPath = "";
            using (RegistryKey resultKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion", false)) {
                if (resultKey != null) {
                    // A missing key or value leaves the path empty, so the folder part of the
                    // formatted path is empty.
                    programFilesPath = resultKey.GetValue(registryKey, "").ToString();
                }
            }

            Logger.getInstance().info("########### PROGRAM FILES PATH ::: " + programFilesPath);

            registrationLaunchFile = String.Format(registrationLaunchFile, programFilesPath);

            // When the tool is not on disk, registration falls back to the web page.
            if (System.IO.File.Exists(registrationLaunchFile)) {
                RunApplication(registrationLaunchFile);
            } else {
                RunProductRegistrationWebSite();
            }
        }

        private void RunProductRegistrationWebSite() {
            RunApplication("http://www.vendor.example/registration/index.html");
        }

        private bool IsWindows8() {
            return new MachineMonitorBusiness(new DataFactory()).IsWin8();
        }

        private void RunApplication(string fileName) {
            ProcessStartInfo start = new ProcessStartInfo();
            start.FileName = fileName;
            try {
                // Only Win32Exception is caught and logged, for example when the file cannot be
                // found; other exceptions reach the caller.
                Process.Start(start);
            }
            catch (System.ComponentModel.Win32Exception) {
                Logger.getInstance().info("Product Registration Business - Unable to start application: " + fileName);
            }
        }

        #endregion
    }
}
