/*
 * Declares a validity check and the choice of one main alert from a list of alerts.
 */
using System.Collections.Generic;

namespace LORRILIA.Modules.Checkup.Business
{
    interface IAlertBusiness
    {
        bool IsValid();

        LORRILIA.Core.Alerts.Alert GetMainAlert(List<LORRILIA.Core.Alerts.Alert> alerts);
    }
}
