/*
 * Passes click events and the user's statistics opt-in setting to the Evritra QualityStats
 * library. Each public method wraps a private worker in try/catch and hands failures to
 * ErrorHandler, so callers get no exception and the bool queries fall back to false. Every worker
 * builds a fresh EvritraQualityStats from the product name, this assembly's version string and the
 * product descriptor, then makes a single call on it. The CanUserChoose worker first checks a
 * value from DebugMonitorBusiness that can override the library's answer.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Evritra.QualityStats;
using LORRILIA.Core;
using LORRILIA.Modules.SystemInformation.Data;
using LORRILIA.Modules.SystemInformation.Entity;

namespace LORRILIA.Modules.SystemInformation.Business
{
    /// <summary>
    /// Logic for click data
    /// </summary>
    public class ClickDataBusiness
    {
        private static readonly String PRODUCT_NAME = "lorrilia";
        private static readonly String PRODUCT_DESC = "YOUR_STATS_PRODUCT_ID";

        public void Save(ClickDataInfo clickdata)
        {
            try
            {
                SafeCallQualityStats(clickdata);
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
        }

        /// <summary>
        /// NoInlining keeps each worker a separately compiled method. A failure to load the stats
        /// library while compiling it is then raised at the call inside the public method's try
        /// block instead of escaping it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SafeCallQualityStats(ClickDataInfo clickdata)
        {
            try
            {
                uint eventId;
                // Nothing is logged unless the event name parses and at least one variable exists.
                // TrimStart removes any leading run of the letters E, V, N and T, so "evnt12"
                // becomes "EVNT12" and then "12", giving eventId 12.
                if (clickdata != null && !string.IsNullOrEmpty(clickdata.EventName) &&
                    clickdata.Variables != null && clickdata.Variables.Length > 0 &&
                    uint.TryParse(clickdata.EventName.ToUpper().TrimStart(new[] { 'E', 'V', 'N', 'T' }), out eventId))
                {
                    List<eVarElement> eVars = new List<eVarElement>();
                    foreach (string[] eVar in clickdata.Variables)
                    {
                        uint eVarId;
                        // Each variable must be a two-element pair of name and value, and "eVar3"
                        // trims to "3", which is logged as id 3 with value eVar[1]. Pairs that
                        // fail this check are skipped quietly, so the event may be logged with
                        // fewer variables or with an empty array.
                        if (eVar != null && eVar.Length == 2 &&
                            uint.TryParse(eVar[0].ToUpper().TrimStart(new[] { 'E', 'V', 'A', 'R' }), out eVarId))
                        {
                            eVars.Add(new eVarElement((int)eVarId, eVar[1]));
                        }
                    }
                    EvritraQualityStats qStats = new EvritraQualityStats(PRODUCT_NAME, typeof(ClickDataBusiness).Assembly.GetName().Version.ToString(), PRODUCT_DESC, false);
                    qStats.LogEvent((int)eventId, eVars.ToArray(), EventPriority.EventPriority_Normal);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
        }

        /// <summary>
        /// Check if user can choose to enable or disable statistics
        /// </summary>
        public bool CanUserChoose()
        {
            bool result = false;
            try
            {
                result = SafeCanUserChoose();
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SafeCanUserChoose()
        {
            bool result = false;
            try
            {
                EvritraQualityStats qStats = new EvritraQualityStats(PRODUCT_NAME, typeof(ClickDataBusiness).Assembly.GetName().Version.ToString(), PRODUCT_DESC, false);
                var debugInfo = new DebugMonitorBusiness(new DataFactory()).GetInformation();
                Logger.getInstance().info("CanUserChoose:", debugInfo.CanUserChoose);
                // A non-null CanUserChoose from the debug monitor data takes precedence. Only when
                // it is null is the library asked whether the user may change the opt-in setting.
                result = debugInfo.CanUserChoose ?? qStats.CanUserChangeOptinSetting();
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }

            return result;
        }

        /// <summary>
        /// Check if statistics are enabled for this user
        /// </summary>
        public bool AreStatisticsEnabled()
        {
            bool result = false;
            try
            {
                result = SafeAreStatisticsEnabled();
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }

            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SafeAreStatisticsEnabled()
        {
            bool result = false;
            try
            {
                EvritraQualityStats qStats = new EvritraQualityStats(PRODUCT_NAME, typeof(ClickDataBusiness).Assembly.GetName().Version.ToString(), PRODUCT_DESC, false);
                // If construction or this query throws, the result stays false, the same fallback
                // the public wrapper uses.
                result = qStats.AreMetricsEnabled();
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }

            return result;
        }

        /// <summary>
        /// Set statistics to enabled or disabled (opt-in or opt-out)
        /// </summary>
        public void SetStatisticsEnabled(bool enabled)
        {
            try
            {
                SafeSetStatisticsEnabled(enabled);
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SafeSetStatisticsEnabled(bool enabled)
        {
            try
            {
                EvritraQualityStats qStats = new EvritraQualityStats(PRODUCT_NAME, typeof(ClickDataBusiness).Assembly.GetName().Version.ToString(), PRODUCT_DESC, false);
                qStats.SetUserOptInState(enabled);
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
        }
    }
}
