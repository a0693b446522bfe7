/*
 * Turns an API monitor business into an alert source: GetMainAlert(alerts) fetches current
 * information through GetInformation and passes it, with the known alerts, to the subclass's
 * two-argument overload, which picks the alert.
 */
using System.Collections.Generic;
using LORRILIA.Core.Alerts;
using LORRILIA.Modules.Support;
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.Support.Business {
    abstract class MonitorAlertBusiness<T> : MonitorAPIBusiness<T>, IAlertBusiness where T : class {
        protected MonitorAlertBusiness(Modules.Support.DataInterface.IDataFactory dataFactory) : base(dataFactory) { }

        public virtual bool IsValid() {
            return true;
        }

        public virtual Alert GetMainAlert(List<Alert> alerts) {
            T info = GetInformation();
            return GetMainAlert(alerts, info);
        }

        public abstract Alert GetMainAlert(List<Alert> alerts, T result);
    }
}
