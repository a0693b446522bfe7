/*
 * Works out the warranty state shown to the user. GetInformation takes the warranty either from
 * values cached in settings or from the server through the data layer. It falls back to the cache
 * when a refresh gives nothing usable, and replaces an unusable result with a NotAvailable
 * placeholder. It then attaches an alert chosen from the days left or the status code, and saves
 * valid server results back to settings. Finally it sets ReturnCode flags for connection, timeout,
 * machine check and administrator state.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LORRILIA.Core;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Support.Data;
using LORRILIA.Modules.Support.Entity;


namespace LORRILIA.Modules.Support.Business
{
    internal class WarrantyBusiness : Business<WarrantyInfo, IWarrantyData>
    {
        /// <summary>
        /// Alert description keys; the will-expire key gets a comma and the number of days left
        /// appended.
        /// </summary>
        private const string ALERT_WILL_EXPIRES = "WarrantyBoxExpires";
        private const string ALERT_EXPIRES_TODAY = "WarrantyBoxExpiresToday";
        private const string ALERT_NOT_CONNECTED = "WarrantyAlertNotConnected";
        private const string ALERT_NO_WARRANTY = "WarrantyAlertNotFound";
        private const string ALERT_REQUEST_TIMEOUT = "WarrantyAlertTimedOut";
        private const string ALERT_NOT_AVAILABLE = "WarrantyAlertNotFound";

        public WarrantyBusiness()
        {
            this.data = new WarrantyData();
        }


        public WarrantyBusiness(IWarrantyData data) : base(data)
        {
        }

        /// <summary>
        /// Also needs the AlertWarrantyPerformance setting, which is read from settings again on
        /// every call.
        /// </summary>
        public override bool IsValid()
        {
            return base.IsValid() && new SettingsMonitorBusiness(new DataFactory()).GetInformation(true).AlertWarrantyPerformance;
        }

        public override WarrantyInfo GetInformation()
        {
            return this.GetInformation(false);
        }

        public override CustomFlags GetFlag()
        {
            return CustomFlags.Support_ShowWarranty;
        }

        /// <summary>
        /// A valid cache gives way only when isRefresh is true and the server returns a non-empty
        /// wed. Example: valid cache, refresh, server answers NotConnected with no wed. The server
        /// result is invalid, so the cache is used; it takes NotConnected if it had no statusCode
        /// and is marked unableToConnect. It keeps its wed-based alert and gets the no-connection
        /// flag.
        /// </summary>
        public WarrantyInfo GetInformation(bool isRefresh)
        {
            WarrantyInfo cached = null;
            WarrantyInfo warranty = null;

            if (data.HasCachedWarranty())
            {
                cached = GetFromCache();
            }

            bool hasCachedWarranty = cached != null && cached.hasValidInfo;
            if (hasCachedWarranty)
            {
                if (isRefresh)
                {
                    warranty = GetFromServer();
                }

                // Without a refresh, warranty is still null here, so the cache is used.
                bool hasInvalidServerResult = warranty == null || !warranty.hasValidInfo;
                if (hasInvalidServerResult)
                {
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
                warranty = GetFromServer();
            }
            // GetFromServer does not return null, so warranty is set here. An invalid result is
            // replaced by the NotAvailable placeholder unless unableToConnect is set.
            bool hasNoValidInfo = !warranty.hasValidInfo && !warranty.unableToConnect;
            if (hasNoValidInfo)
            {
                warranty = GetNoValidInformation();
            }
            warranty.Alert = this.GetAlert(warranty);
            // Cached results, including cache fallbacks after a failed refresh, are not written
            // back.
            if (warranty.hasValidInfo && warranty.isFromServer)
            {
                SaveOnSettings( warranty );
            }
            GetReturnCode(warranty);
            return warranty;
        }

        /// <summary>
        /// Adds flags with OR onto whatever ReturnCode already holds. Unless the status is
        /// NotAvailable, NotConnected and RequestTimeout add their flags, and ReturnCode is then
        /// ANDed with the UtilsEnum mask, keeping only bits present in it. The machine check and
        /// base.IsValid add their flags for every status, so the settings switch in this class's
        /// IsValid never sets the administrator flag.
        /// </summary>
        private void GetReturnCode(WarrantyInfo warrantyInfo)
        {
            if (!StringHelper.Equals(warrantyInfo.statusCode, "NotAvailable"))
            {
                if(StringHelper.Equals(warrantyInfo.statusCode, "NotConnected"))
                {
                    warrantyInfo.ReturnCode |= WarrantyInfo.WarrantyCodeEnum.NO_INTERNET_CONNECTION;
                }

                if(StringHelper.Equals(warrantyInfo.statusCode, "RequestTimeout"))
                {
                    warrantyInfo.ReturnCode |= WarrantyInfo.WarrantyCodeEnum.REQUEST_TIMEOUT;
                }

                warrantyInfo.ReturnCode &= (WarrantyInfo.WarrantyCodeEnum)UtilsEnum.LORRILIA_API_REVERSE_INVALID;
            }

            if (false == new FPSMBiosMonitorBusiness(new DataFactory()).IsEvritraMachine())
            {
                warrantyInfo.ReturnCode |= WarrantyInfo.WarrantyCodeEnum.NOT_A_EVRITRA_SYSTEM;
            }

            if( ! base.IsValid() )
            {
                warrantyInfo.ReturnCode |= WarrantyInfo.WarrantyCodeEnum.DISABLED_BY_ADMINISTRATOR;
            }
        }

        private WarrantyInfo GetNoValidInformation()
        {
            return new WarrantyInfo { statusCode = "NotAvailable", hasValidInfo = false };
        }

        /// <summary>
        /// The cache is valid only when the stored end date, last server access date and
        /// description are all non-empty. Otherwise, or when reading settings throws, an object
        /// with hasValidInfo false is returned rather than null.
        /// </summary>
        private WarrantyInfo GetFromCache()
        {
            WarrantyInfo cachedWarrantyInfo = new WarrantyInfo();

            try
            {
                SettingsInfo settings = new SettingsMonitorBusiness(new DataFactory()).GetInformation();

                string wed = settings.WarrantyWED;
                string lastCheck = settings.WarrantyWEDLastServerAcessDate;
                string desc = settings.WarrantySDFDesc;

                if (!string.IsNullOrEmpty(wed) && !string.IsNullOrEmpty(lastCheck) && !string.IsNullOrEmpty(desc))
                {
                    cachedWarrantyInfo.type = desc;
                    cachedWarrantyInfo.wed = wed;
                    cachedWarrantyInfo.cached = true;
                    cachedWarrantyInfo.hasValidInfo = true;
                    cachedWarrantyInfo.lastCheck = lastCheck;
                }
                else
                {
                    cachedWarrantyInfo.hasValidInfo = false;
                }

            }
            catch (Exception e)
            {
                ErrorHandler.getInstance().Handle(e);
                cachedWarrantyInfo.hasValidInfo = false;
            }

            return cachedWarrantyInfo;
        }

        /// <summary>
        /// Does not return null: a null reply or an exception gives an empty WarrantyInfo that is
        /// not marked as from the server. A reply is marked as from the server, and is valid only
        /// when its wed is non-empty.
        /// </summary>
        private WarrantyInfo GetFromServer()
        {
            WarrantyInfo serverResult = null;

            try
            {
                serverResult = data.GetWarrantyFromEvritraServer();

                if (serverResult == null)
                {
                    serverResult = new WarrantyInfo();
                }
                else
                {
                    serverResult.isFromServer = true;
                    if (!string.IsNullOrEmpty(serverResult.wed))
                    {
                        serverResult.hasValidInfo = true;
                    }
                }
            }
            catch (Exception e)
            {
                serverResult = new WarrantyInfo();
                ErrorHandler.getInstance().Handle(e);
            }

            return serverResult;
        }

        /// <summary>
        /// With a wed, the days left choose the alert. 31 to 60 gives a NonCritical expiry alert,
        /// for example WarrantyBoxExpires,45; 1 to 30 gives a Critical one; 0 gives the
        /// expires-today Critical alert. Above 60 gives none, and below 0 sets expired and returns
        /// null. Without a wed, the status code chooses the alert and its TargetPipe, and an
        /// unlisted status gives null.
        /// </summary>
        private Alert GetAlert( WarrantyInfo warrantyInfo)
        {
            Alert result = null;

            if (warrantyInfo != null)
            {
                if (!string.IsNullOrEmpty(warrantyInfo.wed))
                {
                    if( warrantyInfo.daysLeft < 0 )
                    {
                        warrantyInfo.expired = true;
                    }
                    else
                    {
                        if (warrantyInfo.daysLeft <= 60 && warrantyInfo.daysLeft > 30)
                        {
                            result = NewWarrantyAlert();
                            result.Description = ALERT_WILL_EXPIRES + "," + warrantyInfo.daysLeft;
                            result.Type = "NonCritical";
                        }
                        else if (warrantyInfo.daysLeft > 0 && warrantyInfo.daysLeft <= 30)
                        {
                            result = NewWarrantyAlert();
                            result.Description = ALERT_WILL_EXPIRES + "," + warrantyInfo.daysLeft;
                            result.Type = "Critical";
                        }
                        else if (warrantyInfo.daysLeft == 0)
                        {
                            result = NewWarrantyAlert();
                            result.Description = ALERT_EXPIRES_TODAY;
                            result.Type = "Critical";
                        }

                        return result;
                    }
                }
                else
                {
                    if(StringHelper.Equals(warrantyInfo.statusCode, "NotConnected"))
                    {
                        result = NewWarrantyAlert();
                        result.Description = ALERT_NOT_CONNECTED;
                        result.Type = "NonCritical";
                        result.TargetPipe = "NotConnected";
                    }
                    else if(StringHelper.Equals(warrantyInfo.statusCode, "NotAvailable"))
                    {
                        result = NewWarrantyAlert();
                        result.Description = "WarrantyAlertNotFound";
                        result.Type = "NonCritical";
                        result.TargetPipe = "NotAvailable";
                    }
                    else if (StringHelper.Equals(warrantyInfo.statusCode, "NotFound") ||
                             (StringHelper.Equals(warrantyInfo.statusCode, "OK") && string.IsNullOrEmpty(warrantyInfo.wed)))
                    {
                        // Reached for NotFound, and also for OK, because wed is always empty in
                        // this branch.
                        result = NewWarrantyAlert();
                        result.Description = "WarrantyAlertNotFound";
                        result.Type = "NonCritical";
                        result.TargetPipe = "NotFound";
                    }
                    else if (StringHelper.Equals(warrantyInfo.statusCode, "RequestTimeout"))
                    {
                        result = NewWarrantyAlert();
                        result.Description = ALERT_REQUEST_TIMEOUT;
                        result.Type = "NonCritical";
                        result.TargetPipe = "TimedOut";
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Fields shared by every warranty alert; callers fill in Type and Description and may set
        /// TargetPipe. The fixed Id is what GetMainAlert compares against existing alerts.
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
            data.SaveOnSettings(warranty);
        }


        /// <summary>
        /// Same rule as the system monitor version, but Ids are compared with StringHelper.Equals.
        /// With a null alerts list nothing is marked new and null is returned.
        /// </summary>
        public override Alert GetMainAlert(List<Alert> alerts, WarrantyInfo result)
        {
            Alert warrantyAlert = null;
            if (result != null && result.Alert != null)
            {
                if (alerts != null)
                {
                    if ((from a in alerts where StringHelper.Equals(a.Id, result.Alert.Id) select a).Any() == false)
                    {
                        result.Alert.IsNewAlert = true;
                    }
                }
                if (alerts != null)
                {
                    if ((from a in alerts where a.RemindMeType > -1 && StringHelper.Equals(a.Id, result.Alert.Id) select a).Any() == false)
                    {
                        warrantyAlert = result.Alert;
                    }
                }
            }
            return warrantyAlert;
        }
    }
}
