/*
 * Base for alert business classes that produce a T result from a data source D. Hardware checks go
 * straight to the data source held in bs. GetMainAlert(alerts) calls the subclass's GetInformation
 * and passes the result to the two-argument overload, which returns null unless overridden.
 */
using LORRILIA.Core;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.SystemInformation.Enumeration;
using System.Collections.Generic;

namespace LORRILIA.Modules.SystemInformation.Business
{
    internal abstract class Business<T,D> : IAlertBusiness where D : IData
    {
        protected D bs;

        public abstract T GetInformation();
        
        /// <summary>
        /// Leaves bs at its default value, so the IsThinkPad, IsIdea, IsNotebook, IsEdge and
        /// IsEvritra helpers rely on bs being set by other means before use.
        /// </summary>
        protected Business(){}
        protected Business(D data)
        {
            this.bs = data;
        }

        /// <summary>
        /// Does not use bs. Each call creates a new MachineMonitorBusiness over a new DataFactory
        /// and reads OSArchitecture from its result.
        /// </summary>
        public CPUArchitectureEnum GetCPUArchitecture()
        {
            var machineMonitorBusiness = new MachineMonitorBusiness(new Data.DataFactory());
            var hw = machineMonitorBusiness.GetInformation();
            return hw.OSArchitecture;
        }

        public bool IsThinkPad()
        {
            return bs.IsThinkPad();
        }

        public bool IsIdea()
        {
            return bs.IsIdea();
        }

        public bool IsNotebook()
        {
            return bs.IsNotebook();
        }

        public bool IsEdge()
        {
            return bs.IsEdge();
        }

        public bool IsEvritra()
        {
            return bs.IsEvritra();
        }

        public virtual bool IsValid()
        {
            return true;
        }

        /// <summary>
        /// Gets the main alert.
        /// </summary>
        /// <param name="alerts">The alerts.</param>
        /// <param name="result">The result.</param>
        /// <returns></returns>
        public virtual Alert GetMainAlert(List<Alert> alerts, T result)
        {
            return null;
        }
        public virtual Alert GetMainAlert(List<Alert> alerts)
        {
            T result = GetInformation();
            return GetMainAlert(alerts,result);
        }
        /// <summary>
        /// Returns the enum's zero value unless a subclass overrides it.
        /// </summary>
        public virtual CustomFlagsEnum GetFlag()
        {
            return default(CustomFlagsEnum);
        }
        
    }
}
