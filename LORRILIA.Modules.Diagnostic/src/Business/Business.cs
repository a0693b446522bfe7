using System;
using System.Collections.Generic;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Diagnostic.Data;
using LORRILIA.Modules.Diagnostic.DataInterface;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal abstract class Business<T,D> : IAlertBusiness where D : IData
    {
        protected D data;

        public abstract T GetInformation();

        protected Business()
        {
        }

        protected Business( D data )
        {
            this.data = data;
        }

        #region IAlertBusiness Members
        public CPUArchitecture GetCPUArchitecture()
        {
            MachineMonitorBusiness machineMonitorBusiness = new MachineMonitorBusiness( new DataFactory() );
            return machineMonitorBusiness.GetInformation().OSArchitecture;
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

        public virtual bool IsValid()
        {
            return true;
        }

        public virtual Alert GetMainAlert( List<Alert> alerts, T result )
        {
            throw new NotImplementedException();
        }

        public virtual Alert GetMainAlert( List<Alert> alerts )
        {
            T result = GetInformation();
            return GetMainAlert( alerts, result );
        }

        public virtual CustomFlags GetFlag()
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
