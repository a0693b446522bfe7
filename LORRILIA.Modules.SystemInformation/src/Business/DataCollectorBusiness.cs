/*
 * Creates, starts, stops and deletes Windows Performance Logs and Alerts data collector sets
 * through PlaLibrary COM interop, each addressed by the name it was committed under.
 * AddDataCollector builds a set holding one alert collector and can hand off to RunDataCollector,
 * which starts the set and then records the start through EventLogBusiness built from the injected
 * data factory. Every method creates a fresh DataCollectorSet and, for existing sets, loads it
 * with Query before acting, so no COM object lives between calls. Failures go to the shared
 * ErrorHandler, except in RemoveDataCollector, which swallows only the not-found COM error and
 * rethrows the rest.
 */
using System;
using LORRILIA.Modules.SystemInformation.DataInterface;
using PlaLibrary;
using System.Runtime.InteropServices;
using LORRILIA.Core;

namespace LORRILIA.Modules.SystemInformation.Business
{
    class DataCollectorBusiness
    {
        /// <summary>
        /// Compared against COMException.ErrorCode, which is a signed int, hence the unchecked
        /// cast; RemoveDataCollector ignores exactly this code.
        /// </summary>
        private const int DataCollectorSetNotFound = unchecked((int)0x80300002);

        private IDataFactory DataFactory { get; set; }

        public DataCollectorBusiness(IDataFactory dataFactory)
        {
            DataFactory = dataFactory;
        }

        public void AddDataCollector(string dataCollectorName, string threshold, uint sampleInterval, bool start)
        {
            try
            {
                DataCollectorSet dataCollectorSet = new DataCollectorSet();
                // The collector is created by the new set's own collection and attached only by
                // the Add call below; its name is reused as the set's display name, description,
                // keyword and stored path.
                IAlertDataCollector alertDataCollector = (IAlertDataCollector)dataCollectorSet.DataCollectors.CreateDataCollector(DataCollectorType.plaAlert);
                alertDataCollector.name = dataCollectorName;
                alertDataCollector.EventLog = true;

                dataCollectorSet.DisplayName = alertDataCollector.name;
                dataCollectorSet.Description = alertDataCollector.name;
                dataCollectorSet.DataCollectors.Add((IDataCollector)alertDataCollector);
                alertDataCollector.AlertThresholds = new string[] { threshold };
                // The trigger names the set being built, since the set takes the collector's name.
                alertDataCollector.TriggerDataCollectorSet = alertDataCollector.name;
                alertDataCollector.SampleInterval = sampleInterval;
                dataCollectorSet.SubdirectoryFormatPattern = "yyyyMMdd\\-NNNNNN";
                dataCollectorSet.Keywords = new string[] { alertDataCollector.name };

                dataCollectorSet.Security = "O:BAG:S-1-5-21-3157723417-3947728166-1804243203-513D:AI(A;;FA;;;SY)(A;;FA;;;BA)(A;;FR;;;LU)(A;;0x1301ff;;;S-1-5-80-2661322625-712705077-2999183737-3043590567-590698655)(A;ID;FA;;;SY)(A;ID;FA;;;BA)(A;ID;0x1200ab;;;LU)(A;ID;FR;;;AU)(A;ID;FR;;;LS)(A;ID;FR;;;NS)";
                // The validate-only commit comes first, so an invalid configuration throws before
                // anything is stored; the second commit then creates the set under service\<name>,
                // or updates it if it already exists.
                dataCollectorSet.Commit("service\\" + alertDataCollector.name, null, CommitMode.plaValidateOnly);
                dataCollectorSet.Commit("service\\" + alertDataCollector.name, null, CommitMode.plaCreateOrModify);

                if (start)
                {
                    RunDataCollector(alertDataCollector.name);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
        }

        public void RunDataCollector(string dataCollectorName)
        {
            try
            {
                DataCollectorSet dataCollectorSet = new DataCollectorSet();
                dataCollectorSet.Query(dataCollectorName, null);

                // Only a stopped set is started, so calling this on a running set does nothing;
                // start(false) does not wait for the start, and the event log entry is attempted
                // right after.
                if (dataCollectorSet.Status == DataCollectorSetStatus.plaStopped)
                {
                    dataCollectorSet.start(false);
                    new EventLogBusiness(DataFactory).AddEventLog(dataCollectorName);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
        }

        public void StopDataCollector(string dataCollectorName)
        {
            try
            {
                DataCollectorSet dataCollectorSet = new DataCollectorSet();
                dataCollectorSet.Query(dataCollectorName, null);

                // Stop(true) waits for the set to stop; a set in any other status is left alone.
                if (dataCollectorSet.Status == DataCollectorSetStatus.plaRunning)
                {
                    dataCollectorSet.Stop(true);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
        }

        public void RemoveDataCollector(string NameAlert)
        {
            try
            {
                DataCollectorSet dataCollectorSet = new DataCollectorSet();
                dataCollectorSet.Query(NameAlert, null);

                // A running set is stopped before Delete. A missing name ends in the swallowed
                // not-found error, making removal of an absent set a no-op; any other COM error is
                // rethrown, and non-COM exceptions are not caught here.
                if (dataCollectorSet.Status == DataCollectorSetStatus.plaRunning)
                {
                    dataCollectorSet.Stop(true);
                }
                dataCollectorSet.Delete();
            }
            catch (COMException ex)
            {
                if (ex.ErrorCode != DataCollectorSetNotFound)
                {
                    throw;
                }
            }
        }
    }
}
