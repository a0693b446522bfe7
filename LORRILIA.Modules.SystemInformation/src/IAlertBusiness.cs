using System.Collections.Generic;
using LORRILIA.Core.Alerts;

namespace LORRILIA.Modules.SystemInformation
{
    internal interface IAlertBusiness
    {
        bool IsValid();

        Alert GetMainAlert(List<Alert> alerts);
    }
}
