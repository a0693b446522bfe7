/*
 * Abstract monitor base that requires subclasses to report a CustomFlags value and offers an
 * IsValid check that returns true unless overridden.
 */
using LORRILIA.Core;
using LORRILIA.Modules.Checkup.DataInterface;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Checkup.Business.DataAccess;

namespace LORRILIA.Modules.Checkup.Business
{
    internal abstract class MonitorAPIBusiness<T> : MonitorBusiness<T> where T : class
    {
        public abstract CustomFlags GetFlag();

        protected MonitorAPIBusiness(IDataFactory dataFactory) : base(dataFactory)
        {

        }
        public virtual bool IsValid()
        {
            return true;
        }
    }
}
