/*
 * Base class for checkup business classes that produce a result of type T from a data source D.
 * The hardware-type checks forward to that data source. GetMainAlert(alerts) calls the abstract
 * GetInformation and hands its result to the two-argument overload. Subclasses must override that
 * overload, and GetFlag, because the defaults here throw NotSupportedException.
 */
using LORRILIA.Core.Helper;
using LORRILIA.Core.Alerts;
using LORRILIA.Modules.Checkup.Business.DataAccess.Interfaces;
using System.Collections.Generic;
using LORRILIA.Modules.Checkup.Data;
using LORRILIA.Modules.Checkup.Entity.Attribute;

namespace LORRILIA.Modules.Checkup.Business
{
    internal abstract class Business<T, D> : IAlertBusiness where D : IData
    {
        protected D data;

        /// <summary>
        /// Leaves data at its default value, so the hardware checks below need a subclass to set it
        /// first.
        /// </summary>
        protected Business() { }

        protected Business(D data)
        {
            this.data = data;
        }

        [CanExecute]
        public abstract T GetInformation();

        public CPUArchitecture GetCPUArchitecture()
        {
            // Reads the architecture from a new MachineMonitorBusiness over a new DataFactory, not
            // from this instance's data.
            return new MachineMonitorBusiness(new DataFactory()).GetInformation().OSArchitecture;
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

        /// <summary>
        /// Unless overridden, every business counts as valid.
        /// </summary>
        public virtual bool IsValid()
        {
            return true;
        }

        public virtual Alert GetMainAlert(List<Alert> alerts, T result)
        {
            throw new System.NotSupportedException();
        }

        public virtual Alert GetMainAlert(List<Alert> alerts)
        {
            var result = GetInformation();
            return GetMainAlert(alerts, result);
        }

        public virtual CustomFlags GetFlag()
        {
            throw new System.NotSupportedException();
        }
    }
}
