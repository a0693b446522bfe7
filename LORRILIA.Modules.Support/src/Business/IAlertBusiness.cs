using System.Collections.Generic;
using LORRILIA.Core.Alerts;

namespace LORRILIA.Modules.Support.Business
{
    internal interface IAlertBusiness
    {
        bool IsValid();

        Alert GetMainAlert(List<Alert> alerts);
    }
}
