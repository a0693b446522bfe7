/*
 * Works out whether the machine's product registration is known, builds the alert and status flags
 * for it, and offers ways to launch registration. GetInformation reads the stored date through the
 * settings monitor. When the machine is online and either forced is set or no usable stored date
 * exists, it asks the registration server through the data object and writes any result back to
 * settings. It then calls GetAlert and GetReturnCode, which both read the HTTP status the data
 * object kept from its last server query. The launch methods try protocol handlers, then a local
 * tool, and finally the registration web site.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using LORRILIA.Core;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.SystemInformation.Data;
using LORRILIA.Modules.SystemInformation.Entity;
using LORRILIA.Modules.SystemInformation.Enumeration;
using Microsoft.Win32;

#endregion

namespace LORRILIA.Modules.SystemInformation.Business
{
    internal class ProductRegistrationBusiness : Business<ProductRegistrationInfo, IProductRegistrationData>
    {
        #region Constructors

        /// <summary>
        /// Builds its own data object for the server and registry lookups and clears forced, so
        /// only a missing or unreadable stored date triggers an online query.
        /// </summary>
        public ProductRegistrationBusiness ()
        {
            bs = new ProductRegistrationData();
            forced = false;
        }

        /// <summary>
        /// Hands an injected data object to the base constructor; forced keeps its default of
        /// false.
        /// </summary>
        public ProductRegistrationBusiness(IProductRegistrationData data)
            : base(data)
        {
        }

        #endregion

        #region Private consts

        private const string ALERT_TITLE = "ProductRegistrationAlertTitle";
        private const string NOT_REGISTERED_DESCRIPTION = "ProductRegistrationNotRegisteredAlert";
        private const string SERVER_OUT_DESCRIPTION = "ProductRegistrationServerOutAlert";
        private const string NOT_CONNECTED_DESCRIPTION = "ProductRegistrationNotConnectedAlert";

        #endregion

        #region Public properties

        /// <summary>
        /// If true, will force an online registration
        /// </summary>
        public bool forced { get; set; }

		#endregion

        #region public functions

        public override CustomFlagsEnum GetFlag()
        {
			CustomFlagsEnum flagLSRegistration = CustomFlagsEnum.Support_ShowProductRegistration;
			return flagLSRegistration;
        }

		public override bool IsValid()
		{
			// This override always reports false; GetReturnCode calls base.IsValid instead, so the
			// administrator-disabled flag does not depend on this value.
			return false;
		}

		public override Alert GetMainAlert(List<Alert> alerts, ProductRegistrationInfo result)
		{
			// Returns null when there is no result alert, when alerts is null, or when an alert
			// with the same Id and a RemindMeType above -1 is already listed. Example: a listed
			// alert with that Id and RemindMeType 0 suppresses it, while one with RemindMeType -1
			// still lets it through but leaves IsNewAlert false.
			var main = (Alert)null;
			if (result != null && result.Alert != null)
			{
				if (alerts != null && !alerts.Any(a => StringHelper.Equals(a.Id, result.Alert.Id)))
				{
					result.Alert.IsNewAlert = true;
				}
				if (alerts != null && !alerts.Any(a => a.RemindMeType > -1 && StringHelper.Equals(a.Id, result.Alert.Id)))
				{
					main = result.Alert;
				}
			}
			return main;
		}

		public override ProductRegistrationInfo GetInformation()
		{
			InternetConnectionData internetConnection = new InternetConnectionData();
			ProductRegistrationInfo info = new ProductRegistrationInfo();
            info.Cached = false;
            info.isMetroAppInstalled = bs.MetroAppInstaled();
			SettingsMonitorBusiness settingsMonitor = new SettingsMonitorBusiness(new DataFactory());

			// The stored value is kept as text; date is null when that text is empty or does not
			// parse in the default culture, and that counts as unregistered for the online check
			// below.
			info.RegistrationDate = settingsMonitor.GetInformation().ProductRegistrationDate;
			DateTime? date = Util.ConvertToDateDefaultCulture(info.RegistrationDate);
			// Needs a live connection plus either forced or no parseable stored date; offline, a
			// missing or unparseable value stays exactly as read from settings.
			if (internetConnection.IsConnectedToInternet() && (forced || !date.HasValue))
			{
				try
				{
					InitialValuesMonitorBusiness initialValuesMonitor = new InitialValuesMonitorBusiness(new DataFactory());
					string serialNumber = initialValuesMonitor.GetSerialNumber();
					
					string regDate = bs.GetMachineRegistrationDate(serialNumber);
					date = Util.ConvertToDateDefaultCulture(regDate);
					if (date.HasValue)
					{
						info.RegistrationDate = Util.GetFormattedDate(date.Value);
					}
					// SUCCESS is set whenever the server call returns without throwing, even when
					// its reply held no parseable date and RegistrationDate keeps the stored text.
					info.ReturnCode = ProductRegistrationInfo.ProductRegistrationEnum.SUCCESS;
				}
				catch (Exception ex)
				{
					ErrorHandler.getInstance().Handle(ex);
				}
				// Persists whatever RegistrationDate now holds, which is the stored text when the
				// server gave no parseable date; an empty value is never written.
				if (!string.IsNullOrEmpty(info.RegistrationDate))
				{
					settingsMonitor.SetSettingsValue("ProductRegistrationDate", info.RegistrationDate);
				}
			}
			else
			{
				if (date.HasValue)
				{
					// Reformats a valid stored date and marks it Cached; an unparseable stored
					// value stays as raw text and Cached stays false.
					info.RegistrationDate = Util.GetFormattedDate(date.Value);
                    info.Cached = true;
				}
			}
			// GetAlert must run after the date is settled, since it only raises an alert when
			// RegistrationDate is empty; GetReturnCode then adds flags to the code set above.
			info.Alert = GetAlert(info);
			GetReturnCode(info, internetConnection);
			return info;
		}

        /// <summary>
        /// Determines the Return Code depending on the case.
        /// </summary>
        /// <param name="productRegistrationInfo"> info whose return code is set.</param>
        /// <param name="internet"> internet connection checker.</param>
        private void GetReturnCode(ProductRegistrationInfo productRegistrationInfo, InternetConnectionData internet)
        {
            // Flags are ORed into the existing code, so any code already set is combined with
            // them; the connection check runs again here instead of reusing the earlier result.
            if (!internet.IsConnectedToInternet())
            {
                productRegistrationInfo.ReturnCode |= ProductRegistrationInfo.ProductRegistrationEnum.NO_INTERNET_CONNECTION;
            }
            // The status is whatever the data object recorded on its last server query. With the
            // shown data class it is the default zero value until a query has run, which matches
            // neither case. That class also records timeouts as ServiceUnavailable.
            if (bs.GetOnlineRegisterResponseStatus() == HttpStatusCode.RequestTimeout)
            {
                productRegistrationInfo.ReturnCode |= ProductRegistrationInfo.ProductRegistrationEnum.REQUEST_TIMEOUT;
            }
            if (bs.GetOnlineRegisterResponseStatus() == HttpStatusCode.ServiceUnavailable)
            {
                productRegistrationInfo.ReturnCode |= ProductRegistrationInfo.ProductRegistrationEnum.SERVICE_UNAVAILABLE;
            }
            if (!new FPSMBiosMonitorBusiness(new LORRILIA.Modules.SystemInformation.Data.DataFactory()).IsEvritraMachine())
            {
                productRegistrationInfo.ReturnCode |= ProductRegistrationInfo.ProductRegistrationEnum.NOT_A_EVRITRA_SYSTEM;
            }
			if ( !base.IsValid() )
			{
				productRegistrationInfo.ReturnCode |= ProductRegistrationInfo.ProductRegistrationEnum.DISABLED_BY_ADMINISTRATOR;
			}

            // Masking with Int32.MaxValue keeps bits 0 to 30 and clears the top bit of the 32-bit
            // value.
            productRegistrationInfo.ReturnCode &= (ProductRegistrationInfo.ProductRegistrationEnum)Int32.MaxValue;
        }

        protected Alert GetAlert(ProductRegistrationInfo info)
        {
            var alert = (Alert)null;
            // Alerts only when no registration date is known. A stored already-registered flag
            // suppresses the alert. Otherwise an offline machine gets the not-connected text, a
            // ServiceUnavailable status gets the server-out text, and anything else gets the
            // not-registered text.
            if (string.IsNullOrEmpty(info.RegistrationDate))
            {
                bool alreadyRegistered = new SettingsMonitorBusiness(new DataFactory()).GetInformation(true).ProductRegistrationAlreadyRegistered;
                if (alreadyRegistered)
                {
                    alert = null;
                }
                else if (!bs.IsConnectedToInternet())
                {
                    alert = CreateNonCriticalAlert(NOT_CONNECTED_DESCRIPTION);
                }
                else
                {
                    var response = bs.GetOnlineRegisterResponseStatus();
                    if (response == HttpStatusCode.ServiceUnavailable)
                    {
                        alert = CreateNonCriticalAlert(SERVER_OUT_DESCRIPTION);
                    }
                    else
                    {
                        alert = CreateNonCriticalAlert(NOT_REGISTERED_DESCRIPTION);
                    }

                }
            }

            return alert;
        }

        private Alert CreateNonCriticalAlert(string description)
        {
            // Every variant shares the same Id and Category and differs only in Description, so
            // GetMainAlert treats them as one alert whichever text is chosen.
            var alert = new Alert
            {
                Id = "ProductRegistrationPerformance",
                Title = ALERT_TITLE,
                Category = "ProductRegistrationPerformance",
                Description = description,
                Type = "NonCritical",
                Module = "productRegistrationScreen",
                Menu = "support",
                ImgToken = "productRegistrationAlert",
                Ignored = false,
                Visible = true
            };

            return alert;
        }

        public void RunMetroApp()
        {
            // Set only once a protocol launch has been issued, so a failure before that point
            // falls through to the web site.
            bool runedAsMetro = false;
            try
            {
                using (RegistryKey aKey = Registry.ClassesRoot.OpenSubKey("evritra-metro-discovery"))
                {
                    // The key's default value must equal the expected protocol text. If the key
                    // exists without a default value, ToString throws, the error is handled below,
                    // and the web site is opened.
                    if (aKey != null && StringHelper.Equals(aKey.GetValue("").ToString(), "URL:evritra-metro-discovery"))
                    {
                        runedAsMetro = true;
                        Util.RunApplication("evritra-metro-discovery:PARAM?section=Sections.Registration", null, true);
                    }
                }

                ////if the new one is no installed, try to use the old one
                if (!runedAsMetro)
                {
                    // The older handler is tried only when the newer one was missing or did not
                    // match; MetroAppInstaled checks only this older key.
                    using (RegistryKey aKey = Registry.ClassesRoot.OpenSubKey("evritra-metro-support"))
                    {
                        if (aKey != null && StringHelper.Equals(aKey.GetValue("").ToString(), "URL:evritra-metro-support"))
                        {
                            runedAsMetro = true;
                            Util.RunApplication("evritra-metro-support:PARAM?section=Sections.Registration", null, true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }

            if (!runedAsMetro)
            {
                RunProductRegistrationWebSite();
            }
        }

        /// <summary>
        /// Runs EvritraReg.exe, if it exist. Otherwise, the Product Registration Web Site will be opened.
        /// </summary>
        public void RunRegistrationTool()
        {
            string fileName = @"{0}\Lenovo Registration\EvritraReg.exe";
            string ProgramFiles = "ProgramFilesDir";
            // On a 32-bit OS the plain program-files value is read; otherwise the x86 one is used.
            if (GetCPUArchitecture() == CPUArchitectureEnum.OS_32_Bits)
            {
                ProgramFiles = "ProgramFilesDir";
            }
            else
            {
                ProgramFiles = "ProgramFilesDir (x86)";
            }
            string regPath = "";
            // Reads the folder from the machine-wide CurrentVersion key; when the key or value is
            // missing, regPath stays empty and the formatted path starts at the root of the
            // current drive.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion", false))
            {
                if (key != null)
                {
                    regPath = key.GetValue(ProgramFiles, "").ToString();
                }
            }
            Logger.getInstance().info("########### PROGRAM FILES PATH ::: " + regPath);
            fileName = String.Format(fileName, regPath);

            // A missing executable falls back to the web site, just as RunMetroApp does when no
            // handler is found.
            if (System.IO.File.Exists(fileName))
            {
                RunApplication(fileName);
            }
            else
            {
                RunProductRegistrationWebSite();
            }
        }

        /// <summary>
        /// Opens the product registration web site
        /// </summary>
        private void RunProductRegistrationWebSite()
        {
            RunApplication("http://www.evritra.com/registration/index.html");
        }
        /// <summary>
        /// Check for win8 OS
        /// </summary>
        /// <returns>True/False</returns>
        private bool IsWindows8()
        {
            return new MachineMonitorBusiness(new DataFactory()).IsWin8();
        }
        /// <summary>
        /// Runs the application
        /// </summary>
        /// <param name="fileName">FullPath of the Application</param>
        private void RunApplication(string fileName)
        {
            // Only FileName is set, so the same method launches both executables and the web
            // address. A Win32Exception, such as for a missing target, is only logged, while other
            // exceptions propagate to the caller.
            ProcessStartInfo startApp = new ProcessStartInfo();
            startApp.FileName = fileName;				//set the filename
            try
            {
                Process.Start(startApp);				// and run
            }
            catch (Win32Exception)
            {
                Logger.getInstance().info("Product Registration Business - Unable to start application: " + fileName);
            }
        }
        #endregion
    }
}
