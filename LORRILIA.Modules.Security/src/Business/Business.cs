/*
 * Base for business classes that return a result of type T through a data object of type D and
 * that offer machine-family checks and alert hooks. The family checks pass straight to the data
 * object given to the constructor that takes D. With the parameterless constructor, data stays
 * unset. GetMainAlert(alerts) calls GetInformation and then hands the result to the two-argument
 * overload. In this base class that overload throws NotImplementedException, as GetFlag does.
 */
using System;
using System.Collections.Generic;
using LORRILIA.Core.Helper;
using LORRILIA.Core.Security;
using LORRILIA.Core.Alerts;
using LORRILIA.Modules.Security.Entity.Attribute;
using LORRILIA.Core;

namespace LORRILIA.Modules.Security.Business
{
    internal abstract class Business<T, D> : IAlertBusiness
        where D : LORRILIA.Modules.Security.Business.DataAccess.Interfaces.IData
    {
        /// <summary>
        /// Source of every family check below. It is set only by the constructor that takes D.
        /// </summary>
        protected D data;

        [CanExecute]
        public abstract T GetInformation();

        protected Business()
        {
            
        }

        protected Business(D data)
        {
            this.data = data;
        }

        /// <summary>
        /// Ignores data and builds a new MachineMonitorBusiness over a new DataFactory on each
        /// call. It returns only the OSArchitecture of that call's result.
        /// </summary>
        public CPUArchitecture GetCPUArchitecture()
        {
            var mmb = new MachineMonitorBusiness(new Data.DataFactory());
            return mmb.GetInformation().OSArchitecture;
        }

        public bool IsThinkPad()
        {
            return data.IsThinkPad();
        }

        public bool IsIdea()
        {
            return data.IsIdea();
        }

        public bool IsNotebook()
        {
            return data.IsNotebook();
        }

        public bool IsEdge()
        {
            return data.IsEdge();
        }


        public bool IsEvritra()
        {
            return data.IsEvritra();
        }

        #region IAlertBusiness Members

        public virtual bool IsValid()
        {
            return true;
        }

        public virtual Alert GetMainAlert(System.Collections.Generic.List<Alert> alerts, T result)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Each call runs GetInformation again, so the alert always reflects fresh information.
        /// </summary>
        public virtual Alert GetMainAlert(System.Collections.Generic.List<Alert> alerts)
        {
            T result = GetInformation();
            return GetMainAlert(alerts,result);
        }

        public virtual CustomFlags GetFlag()
        {
            throw new NotImplementedException();
        }

        #endregion


    }
}
