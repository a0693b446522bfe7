/*
 * Contract for deciding whether an alert check applies and for picking one alert out of a list of
 * alerts.
 */
using System.Collections.Generic;
using LORRILIA.Core.Alerts;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal interface IAlertBusiness
    {
        bool IsValid();

        Alert GetMainAlert(List<Alert> alerts);
    }
}
