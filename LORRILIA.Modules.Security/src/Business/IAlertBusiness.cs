/*
 * Contract for a validity check and for choosing one main alert from a list.
 */
using LORRILIA.Core.Alerts;
using System.Collections.Generic;


namespace LORRILIA.Modules.Security.Business
{
    internal interface IAlertBusiness
    {
        bool IsValid();
        Alert GetMainAlert(List<Alert> alerts);
    }
}
