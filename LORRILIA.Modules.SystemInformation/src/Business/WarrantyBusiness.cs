/*
 * Picks the warranty record to show, choosing between the copy saved in settings and a fresh
 * server query, then attaches an alert and status flag bits. GetInformation(bool) drives the flow:
 * it reads the cache when HasCachedWarranty allows, queries the server when there is no usable
 * cache or a refresh is requested, and falls back to the cache when the server reply is not valid.
 * When nothing valid remains and no connection failure is recorded, it substitutes a NotAvailable
 * record. GetAlert then maps the remaining days or the status code to an alert, only valid server
 * results are saved, and GetReturnCode sets the flag bits last.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using LORRILIA.Core;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.SystemInformation.Data;
using LORRILIA.Modules.SystemInformation.Entity;
using LORRILIA.Modules.SystemInformation.Enumeration;

namespace LORRILIA.Modules.SystemInformation.Business
{
    class WarrantyBusiness : Business<WarrantyInfo, IWarrantyData>
    {
        /// <summary>
        /// Resource keys placed in Alert.Description; GetAlert appends ",&lt;days&gt;" to the
        /// will-expire key, and the not-available case reuses the not-found key.
        /// </summary>
        private const string ALERT_WILL_EXPIRES = "WarrantyBoxExpires";
        private const string ALERT_EXPIRES_TODAY = "WarrantyBoxExpiresToday";
        private const string ALERT_NOT_CONNECTED = "WarrantyAlertNotConnected";
        private const string ALERT_NO_WARRANTY = "WarrantyAlertNotFound";
        private const string ALERT_REQUEST_TIMEOUT = "WarrantyAlertTimedOut";
        private const string ALERT_NOT_AVAILABLE = ALERT_NO_WARRANTY;

        public WarrantyBusiness()
            : base()
        {
            // The parameterless constructor supplies WarrantyData; the other constructor passes
            // any IWarrantyData to the base.
            bs = new WarrantyData();
        }
        
        public WarrantyBusiness(IWarrantyData data)
            : base(data)
        {}

        /// <summary>
        /// Needs both the base check and the warranty alert setting; GetReturnCode checks
        /// base.IsValid alone, so turning the setting off does not add DISABLED_BY_ADMINISTRATOR.
        /// </summary>
        public override bool IsValid()
        {
            return (base.IsValid() && new SettingsMonitorBusiness(new DataFactory()).GetInformation(true).AlertWarrantyPerformance);
        }

        public override WarrantyInfo GetInformation()
        {
            // Never forces a server call, so a usable cache is returned as is.
            return GetInformation(false);
        }

        public override CustomFlagsEnum GetFlag()
        {
            return CustomFlagsEnum.Support_ShowWarranty;
        }

        public WarrantyInfo GetInformation(bool isRefresh)
        {
            WarrantyInfo warrantyInfoCache = null;
            // HasCachedWarranty needs a parseable end date and a description, while GetFromCache
            // also needs the last access date, so a cache can pass here and still come back
            // invalid, which sends control to the server branch.
            if (bs.HasCachedWarranty())
            {
                warrantyInfoCache = GetFromCache();
            }
            WarrantyInfo warrantyInfo = null;
            if ( (warrantyInfoCache != null) && (warrantyInfoCache.hasValidInfo) )
            {
                if ( isRefresh )
                {
                    warrantyInfo = GetFromServer();
                }
                if ( (warrantyInfo == null) || (!warrantyInfo.hasValidInfo) )
                {
                    // A failed server reply's status, such as NotConnected, is copied onto the
                    // cache only when the cache has none; unableToConnect marks the shown data as
                    // stale while the cached end date still drives the alert.
                    if ((String.IsNullOrEmpty(warrantyInfoCache.statusCode)) && (warrantyInfo != null))
                    {
                        warrantyInfoCache.statusCode = warrantyInfo.statusCode;
                        warrantyInfoCache.unableToConnect = true;
                    }
                    warrantyInfo = warrantyInfoCache;
                }
            }
            else
            {
                // GetFromServer never returns null, so the field reads below cannot hit a null
                // record.
                warrantyInfo = GetFromServer();
            }
            // Connection failures keep their status code so GetAlert can report NotConnected or
            // RequestTimeout; any other invalid result becomes the NotAvailable placeholder.
            if ((!warrantyInfo.hasValidInfo) && (!warrantyInfo.unableToConnect))
            {
                warrantyInfo = GetNoValidInformation();
            }
            warrantyInfo.Alert = GetAlert(warrantyInfo);
            // Only records marked by GetFromServer are saved; GetFromCache does not set
            // isFromServer.
            if ((warrantyInfo.hasValidInfo) && (warrantyInfo.isFromServer))
            {
                SaveOnSettings(warrantyInfo);
            }
            GetReturnCode(warrantyInfo);
            return warrantyInfo;
        }

        /// <summary>
        /// For statuses other than NotAvailable, the connection bits are ORed in and the result is
        /// then masked with UtilsEnum.LORRILIA_API_REVERSE_INVALID; NotAvailable skips both steps.
        /// The machine and administrator bits are added after the mask, so it never clears them.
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
            if (!base.IsValid())
            {
                warrantyInfo.ReturnCode |= WarrantyInfo.WarrantyCodeEnum.DISABLED_BY_ADMINISTRATOR;
            }
        }
        
        /// <summary>
        /// Placeholder for when neither cache nor server gave usable data; GetAlert turns its
        /// status into the not-available alert when no end date is set.
        /// </summary>
        private WarrantyInfo GetNoValidInformation()
        {
            return new WarrantyInfo()
            {
                statusCode = "NotAvailable",
                hasValidInfo = false,
            };
        }

        /// <summary>
        /// All three settings values must be non-empty; otherwise, or on any exception, the record
        /// is returned with hasValidInfo false rather than null.
        /// </summary>
        private WarrantyInfo GetFromCache()
        {
            WarrantyInfo warrantyInfo = new WarrantyInfo();
            try
            {
                SettingsInfo settingsInfo = new SettingsMonitorBusiness(new DataFactory()).GetInformation();
                string warrantyWED = settingsInfo.WarrantyWED;
                string warrantyLastAccess = settingsInfo.WarrantyWEDLastServerAcessDate;
                string warrantySDFDesc = settingsInfo.WarrantySDFDesc;
                if ( (!String.IsNullOrEmpty(warrantyWED)) && (!String.IsNullOrEmpty(warrantyLastAccess)) && (!String.IsNullOrEmpty(warrantySDFDesc)) )
                {
                    warrantyInfo.type = warrantySDFDesc;
                    warrantyInfo.wed = warrantyWED;
                    warrantyInfo.cached = true;
                    warrantyInfo.hasValidInfo = true;
                    warrantyInfo.lastCheck = warrantyLastAccess;
                }
                else
                {
                    warrantyInfo.hasValidInfo = false;
                }
            }
            catch (Exception exc)
            {
                ErrorHandler.getInstance().Handle(exc);
                warrantyInfo.hasValidInfo = false;
            }
            return warrantyInfo;
        }

        /// <summary>
        /// Null replies and exceptions become an empty WarrantyInfo, and a reply counts as valid
        /// only when its end date is non-empty.
        /// </summary>
        private WarrantyInfo GetFromServer()
        {
            WarrantyInfo warrantyInfo = null;
            try
            {
                warrantyInfo = bs.GetWarrantyFromEvritraServer();
                if ((warrantyInfo == null))
                {
                    warrantyInfo = new WarrantyInfo();
                }
                else
                {
                    // Failure replies from the data object, such as NotConnected, are flagged here
                    // too, but they stay invalid without an end date.
                    warrantyInfo.isFromServer = true;
                    if ((!String.IsNullOrEmpty(warrantyInfo.wed)) )
                    {
                        warrantyInfo.hasValidInfo = true;
                    }
                }
            }
            catch (Exception exc)
            {
                warrantyInfo = new WarrantyInfo();
                ErrorHandler.getInstance().Handle(exc);
            }
            return warrantyInfo;
        }

        /// <summary>
        /// Uses daysLeft when an end date exists and statusCode otherwise. For example, 45 days
        /// gives a NonCritical "WarrantyBoxExpires,45", 10 gives the same text as Critical, 0 gives
        /// the expires-today key, a negative count sets expired with no alert, and above 60 there
        /// is no alert.
        /// </summary>
        private Alert GetAlert(WarrantyInfo warrantyInfo)
        {
            Alert alert = null;
            if (null != warrantyInfo)
            {
                if ( ! String.IsNullOrEmpty(warrantyInfo.wed) )
                {
                    if ( warrantyInfo.daysLeft < 0 )
                    {
                        warrantyInfo.expired = true;
                    }
                    else if ( (warrantyInfo.daysLeft <= 60) && (warrantyInfo.daysLeft > 30) )
                    {
                        alert = NewWarrantyAlert();
                        alert.Description = ALERT_WILL_EXPIRES + "," + warrantyInfo.daysLeft;
                        alert.Type = "NonCritical";
                    }
                    else if ( (warrantyInfo.daysLeft > 0) && (warrantyInfo.daysLeft <= 30) )
                    {
                        alert = NewWarrantyAlert();
                        alert.Description = ALERT_WILL_EXPIRES + "," + warrantyInfo.daysLeft;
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
                    // An unknown status code matches none of these branches and yields null.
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
                             || (StringHelper.Equals(warrantyInfo.statusCode, "OK") && String.IsNullOrEmpty(warrantyInfo.wed)) )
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
                return alert;
            }
            return null;
        }

        /// <summary>
        /// Identity fields shared by every warranty alert; callers fill in Description, Type and
        /// TargetPipe.
        /// </summary>
        private Alert NewWarrantyAlert()
        {
            return new Alert()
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
                Description = "",
            };
        }

        public void SaveOnSettings(WarrantyInfo warranty)
        {
            bs.SaveOnSettings(warranty);
        }
        
        /// <summary>
        /// Marks the alert as new when no known alert has the same Id, and returns it unless a
        /// known alert with that Id has RemindMeType above -1. A null list returns null and leaves
        /// IsNewAlert untouched.
        /// </summary>
        public override Alert GetMainAlert(List<Alert> alerts, WarrantyInfo result)
        {
            Alert alert = null;
            if (result != null && result.Alert != null)
            {
                if (alerts != null && !alerts.Any(a => StringHelper.Equals(a.Id, result.Alert.Id)))
                    result.Alert.IsNewAlert = true;

                if (alerts != null && !alerts.Any(a => a.RemindMeType > -1 && StringHelper.Equals(a.Id, result.Alert.Id)))
                    alert = result.Alert;
            }
            return alert;
        }
    }
}
