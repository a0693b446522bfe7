/*
 * Produces WarrantyInfo by combining warranty values cached in settings with a server lookup, then
 * attaches an alert and return-code flags. GetInformation(bool) prefers a valid cache and contacts
 * the server only on refresh or when the cache is unusable. It falls back to the cache when the
 * server result is not valid. It substitutes a NotAvailable result when nothing valid exists and
 * no connection failure is flagged. Valid server results are saved back to settings, which is
 * where later calls read the cache from. GetAlert picks severity from daysLeft, or from statusCode
 * when no wed is known.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORRILIA.Core;
using LORRILIA.Core.Alerts;
using LORRILIA.Modules.Diagnostic.Entity;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Diagnostic.Data;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal class WarrantyBusiness : Business<WarrantyInfo, IWarrantyData>
    {
        private const string ALERT_WILL_EXPIRES = "WarrantyBoxExpires";

        private const string ALERT_EXPIRES_TODAY = "WarrantyBoxExpiresToday";

        private const string ALERT_NOT_CONNECTED = "WarrantyAlertNotConnected";

        private const string ALERT_NO_WARRANTY = "WarrantyAlertNotFound";

        private const string ALERT_REQUEST_TIMEOUT = "WarrantyAlertTimedOut";

        /// <summary>
        /// Holds the same resource key as ALERT_NO_WARRANTY, so NotAvailable and NotFound alerts
        /// show the same description text.
        /// </summary>
        private const string ALERT_NOT_AVAILABLE = "WarrantyAlertNotFound";

        /// <summary>
        /// Assigns the data field directly instead of passing a WarrantyData to the base
        /// constructor.
        /// </summary>
        public WarrantyBusiness()
        {
            this.data = new WarrantyData();
        }

        public WarrantyBusiness(IWarrantyData data) : base(data) { }

        /// <summary>
        /// Reads the settings on every call; the warranty alert setting must be on in addition to
        /// the base check.
        /// </summary>
        public override bool IsValid()
        {
            return base.IsValid() && new SettingsMonitorBusiness(new DataFactory()).GetInformation(true)
                                                                                   .AlertWarrantyPerformance;
        }

        public override WarrantyInfo GetInformation()
        {
            return GetInformation(false);
        }

        public override CustomFlags GetFlag()
        {
            return CustomFlags.Support_ShowWarranty;
        }

        /// <summary>
        /// Example: cache valid, refresh requested, and the server returns NotConnected with no
        /// wed. The server result is not valid, so the cache is returned. If the cache had no
        /// statusCode, it takes NotConnected and unableToConnect. Without refresh, a valid cache is
        /// returned as is and the server is not called.
        /// </summary>
        public WarrantyInfo GetInformation(bool isRefresh)
        {
            WarrantyInfo cached = null;
            WarrantyInfo warranty = null;
            if (this.data.HasCachedWarranty())
            {
                cached = this.GetFromCache();
            }
            if (cached != null && cached.hasValidInfo)
            {
                if (isRefresh)
                {
                    warranty = this.GetFromServer();
                }
                if (warranty == null || !warranty.hasValidInfo)
                {
                    // Without refresh, warranty is still null here, so the cache keeps its own
                    // status.
                    if (string.IsNullOrEmpty(cached.statusCode) && warranty != null)
                    {
                        cached.statusCode = warranty.statusCode;
                        cached.unableToConnect = true;
                    }
                    warranty = cached;
                }
            }
            else
            {
                warranty = this.GetFromServer();
            }

            // GetFromServer never returns null, so warranty is set here. A result without valid
            // info keeps its statusCode only when unableToConnect is set.
            if (!warranty.hasValidInfo && !warranty.unableToConnect)
            {
                warranty = this.GetNoValidInformation();
            }

            warranty.Alert = this.GetAlert(warranty);

            // Only fresh server data is saved; a result served from cache is never written back.
            if (warranty.hasValidInfo && warranty.isFromServer)
            {
                this.SaveOnSettings(warranty);
            }

            GetReturnCode(warranty);

            return warranty;
        }

        /// <summary>
        /// Adds network flags from statusCode, then ANDs ReturnCode with the mask constant; a
        /// NotAvailable status skips both steps. The machine check and the administrator flag run
        /// afterwards, so the mask never clears those two.
        /// </summary>
        private void GetReturnCode(WarrantyInfo warrantyInfo)
        {
            if (!StringHelper.Equals(warrantyInfo.statusCode, "NotAvailable"))
            {
                if (StringHelper.Equals(warrantyInfo.statusCode, "NotConnected"))
                {
                    warrantyInfo.ReturnCode |= WarrantyInfo.WarrantyCodeEnum.NO_INTERNET_CONNECTION;
                }
                if (StringHelper.Equals(warrantyInfo.statusCode, "RequestTimeout"))
                {
                    warrantyInfo.ReturnCode |= WarrantyInfo.WarrantyCodeEnum.REQUEST_TIMEOUT;
                }

                warrantyInfo.ReturnCode &= (WarrantyInfo.WarrantyCodeEnum)UtilsEnum.LORRILIA_API_REVERSE_INVALID;
            }

            if (!new FPSMBiosMonitorBusiness(new DataFactory()).IsEvritraMachine())
            {
                warrantyInfo.ReturnCode |= WarrantyInfo.WarrantyCodeEnum.NOT_A_EVRITRA_SYSTEM;
            }

            // Uses base.IsValid, so the warranty alert setting checked in this class's IsValid
            // does not set this flag.
            if (!base.IsValid())
            {
                warrantyInfo.ReturnCode |= WarrantyInfo.WarrantyCodeEnum.DISABLED_BY_ADMINISTRATOR;
            }
        }

        private WarrantyInfo GetNoValidInformation()
        {
            return new WarrantyInfo
            {
                statusCode = "NotAvailable",
                hasValidInfo = false
            };
        }

        /// <summary>
        /// A valid cache needs all three settings non-empty. Any missing value or any exception
        /// gives hasValidInfo false, which makes GetInformation go to the server.
        /// </summary>
        private WarrantyInfo GetFromCache()
        {
            WarrantyInfo info = new WarrantyInfo();
            try
            {
                SettingsInfo settingsInfo = new SettingsMonitorBusiness(new DataFactory()).GetInformation();

                string entitlementDate = settingsInfo.WarrantyWED;
                string lastAccessDate = settingsInfo.WarrantyWEDLastServerAcessDate;
                string sdfDescription = settingsInfo.WarrantySDFDesc;
                if (!string.IsNullOrEmpty(entitlementDate) 
                    && !string.IsNullOrEmpty(lastAccessDate) 
                    && !string.IsNullOrEmpty(sdfDescription))
                {
                    info.type = sdfDescription;
                    info.wed = entitlementDate;
                    info.cached = true;
                    info.hasValidInfo = true;
                    info.lastCheck = lastAccessDate;
                }
                else
                {
                    info.hasValidInfo = false;
                }
            }
            catch (Exception exc)
            {
                ErrorHandler.getInstance().Handle(exc);
                info.hasValidInfo = false;
            }
            return info;
        }

        /// <summary>
        /// Never returns null: a null reply or an exception gives an empty WarrantyInfo with
        /// isFromServer false. A reply counts as valid only when wed is non-empty.
        /// </summary>
        private WarrantyInfo GetFromServer()
        {
            WarrantyInfo info = null;
            try
            {
                info = this.data.GetWarrantyFromEvritraServer();
                if (info == null)
                {
                    info = new WarrantyInfo();
                }
                else 
                {
                    info.isFromServer = true;
                    if (!string.IsNullOrEmpty(info.wed))
                    {
                        info.hasValidInfo = true;
                    }
                }
            }
            catch (Exception exc)
            {
                info = new WarrantyInfo();
                ErrorHandler.getInstance().Handle(exc);
            }

            return info;
        }
        
        /// <summary>
        /// With a wed, daysLeft decides the alert. Example: 45 gives NonCritical
        /// "WarrantyBoxExpires,45"; 10 gives Critical; 0 gives the expires-today text; -3 sets
        /// expired with no alert; above 60 gives none.
        /// </summary>
        private Alert GetAlert(WarrantyInfo warrantyInfo)
        {
            Alert alert = null;

            if (warrantyInfo != null)
            {
                if (!string.IsNullOrEmpty(warrantyInfo.wed))
                {
                    if (warrantyInfo.daysLeft < 0)
                    {
                        warrantyInfo.expired = true;
                    }
                    else if (warrantyInfo.daysLeft <= 60 && warrantyInfo.daysLeft > 30)
                    {
                        alert = NewWarrantyAlert();
                        alert.Description = (ALERT_WILL_EXPIRES + "," + warrantyInfo.daysLeft);
                        alert.Type = "NonCritical";
                    }
                    else if (warrantyInfo.daysLeft > 0 && warrantyInfo.daysLeft <= 30)
                    {
                        alert = NewWarrantyAlert();
                        alert.Description = (ALERT_WILL_EXPIRES + "," + warrantyInfo.daysLeft);
                        alert.Type = "Critical";
                    }
                    else if (warrantyInfo.daysLeft == 0)
                    {
                        alert = NewWarrantyAlert();
                        alert.Description = ALERT_EXPIRES_TODAY;
                        alert.Type = "Critical";
                    }
                }
                else
                {
                    // Without a wed, statusCode decides the alert and sets TargetPipe; OK counts
                    // as no warranty here. Any other status gives no alert.
                    if (StringHelper.Equals(warrantyInfo.statusCode, "NotConnected"))
                    {
                        alert = NewWarrantyAlert();
                        alert.Description = ALERT_NOT_CONNECTED;
                        alert.Type = "NonCritical";
                        alert.TargetPipe = "NotConnected";
                    }
                    else if (StringHelper.Equals(warrantyInfo.statusCode, "NotAvailable"))
                    {
                        alert = NewWarrantyAlert();
                        alert.Description = ALERT_NOT_AVAILABLE;
                        alert.Type = "NonCritical";
                        alert.TargetPipe = "NotAvailable";
                    }
                    else if (StringHelper.Equals(warrantyInfo.statusCode, "NotFound") 
                             || (StringHelper.Equals(warrantyInfo.statusCode, "OK") && string.IsNullOrEmpty(warrantyInfo.wed)))
                    {
                        alert = NewWarrantyAlert();
                        alert.Description = ALERT_NO_WARRANTY;
                        alert.Type = "NonCritical";
                        alert.TargetPipe = "NotFound";
                    }
                    else if (StringHelper.Equals(warrantyInfo.statusCode, "RequestTimeout"))
                    {
                        alert = NewWarrantyAlert();
                        alert.Description = ALERT_REQUEST_TIMEOUT;
                        alert.Type = "NonCritical";
                        alert.TargetPipe = "TimedOut";
                    }
                }
            }

            return alert;
        }

        /// <summary>
        /// Every warranty alert shares one Id, so GetMainAlert treats them as one alert whatever
        /// their description; Type is left for the caller to set.
        /// </summary>
        private Alert NewWarrantyAlert()
        {
            return new Alert
            {
                Id = "WarrantyPerformance",
                Title = "WarrantyAlertTitle",
                Category = "WarrantyPerformance",
                Module = "warrantyScreen",
                Menu = "support",
                ImgToken = "warrantyAlert",
                TargetPipe = null,
                Ignored = false,
                Visible = true,
                Description = ""
            };
        }

        public void SaveOnSettings(WarrantyInfo warranty)
        {
            this.data.SaveOnSettings(warranty);
        }

        /// <summary>
        /// Same rule as the system monitor: the alert is new when no existing alert has its Id. It
        /// is suppressed when an existing one with that Id has RemindMeType above -1. Ids are
        /// compared with StringHelper.Equals, and a null alert list never yields a main alert.
        /// </summary>
        public override Alert GetMainAlert(List<Alert> alerts, WarrantyInfo result)
        {
            Alert mainAlert = null;
            if (result != null && result.Alert != null)
            {
                if (alerts != null && !alerts.Any(a => StringHelper.Equals(a.Id, result.Alert.Id)))
                {
                    result.Alert.IsNewAlert = true;
                }

                if (alerts != null && !alerts.Any(a => a.RemindMeType > -1 && StringHelper.Equals(a.Id, result.Alert.Id)))
                {
                    mainAlert = result.Alert;
                }
            }

            return mainAlert;
        }
    }
}
