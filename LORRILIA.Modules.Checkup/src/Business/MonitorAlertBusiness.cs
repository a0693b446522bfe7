/*
 * Abstract alert-capable monitor. The one-argument GetMainAlert fetches current data through
 * GetInformation and passes it to the abstract overload, so subclasses only choose an alert from
 * data they are given. IsValid returns true here.
 */
using System.Collections.Generic;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Checkup.DataInterface;

namespace LORRILIA.Modules.Checkup.Business
{
	internal abstract class MonitorAlertBusiness<T> : MonitorAPIBusiness<T>, IAlertBusiness
		where T : class
	{
		protected MonitorAlertBusiness(IDataFactory dataFactory) : base(dataFactory)
		{

		}

		public override bool IsValid()
		{
			return true;
		}

		public virtual Alert GetMainAlert(List<Alert> alerts)
		{
			T result = GetInformation();
			return GetMainAlert(alerts, result);
		}

		public abstract Alert GetMainAlert(List<Alert> alerts, T result);
	}
}
