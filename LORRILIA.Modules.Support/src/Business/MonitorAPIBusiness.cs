/*
 * Base for monitor businesses exposed to the API: subclasses report their feature flag and may
 * override IsValid, which defaults to true.
 */
using LORRILIA.Modules.Support.DataInterface;
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.Support.Business {
    abstract class MonitorAPIBusiness<T>: MonitorBusiness<T> where T: class {
        protected MonitorAPIBusiness(IDataFactory dataFactory) : base(dataFactory) { }

        public virtual bool IsValid() {
            return true;
        }

        public abstract CustomFlags GetFlag();
    }
}
