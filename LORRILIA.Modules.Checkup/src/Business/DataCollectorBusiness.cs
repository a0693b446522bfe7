/*
 * Creates, starts, stops and deletes Windows Performance Logs and Alerts collector sets through
 * the PLA COM library. Each call works on a new DataCollectorSetClass, which is either loaded by
 * name with Query or saved with Commit. AddDataCollector builds an alert collector and can start
 * it at once. RunDataCollector then records the start through EventLogBusiness, which is why the
 * class keeps the data factory. The first three public methods hand any exception to ErrorHandler,
 * while RemoveDataCollector lets every exception except one COM error code reach the caller.
 */
using LORRILIA.Core;
using LORRILIA.Modules.Checkup.DataInterface;
using PlaLibrary;
using System;
using System.Runtime.InteropServices;
using System.Security.Principal;

namespace LORRILIA.Modules.Checkup.Business
{
    class DataCollectorBusiness
    {
        private IDataFactory DataFactory { get; set; }

        public DataCollectorBusiness(IDataFactory dataFactory)
        {
            DataFactory = dataFactory;
        }

        /// <summary>
        /// Builds a set that holds a single alert collector. The set's name, display name,
        /// description and keyword are all dataCollectorName. The alert checks the single threshold
        /// string every sampleInterval, in the units PLA uses. The set is committed under
        /// "service\" plus the name, but RunDataCollector receives the plain alert.name.
        /// </summary>
        public void AddDataCollector(string dataCollectorName, string threshold, uint sampleInterval, bool start)
        {
            try
            {
                var dataCollectorSet = new DataCollectorSetClass();

                var alert = (IAlertDataCollector)dataCollectorSet.DataCollectors.CreateDataCollector(DataCollectorType.plaAlert);
                alert.name = dataCollectorName;
                alert.EventLog = true;
                dataCollectorSet.DisplayName = alert.name;
                dataCollectorSet.Description = alert.name;
                dataCollectorSet.DataCollectors.Add(alert);
                alert.AlertThresholds = new string[] { threshold };
                // The alert triggers its own set by name.
                alert.TriggerDataCollectorSet = alert.name;
                alert.SampleInterval = sampleInterval;
                // PLA expands NNNNNN to a running serial number, so each run writes to its own
                // dated subdirectory.
                dataCollectorSet.SubdirectoryFormatPattern = @"yyyyMMdd\-NNNNNN";
                dataCollectorSet.Keywords = new string[] { alert.name };

                // The descriptor string is applied exactly as written, and it decides which
                // accounts may read or control the set.
                dataCollectorSet.Security = "O:BAG:S-1-5-21-3157723417-3947728166-1804243203-513D:AI(A;;FA;;;SY)(A;;FA;;;BA)(A;;FR;;;LU)(A;;0x1301ff;;;S-1-5-80-2661322625-712705077-2999183737-3043590567-590698655)(A;ID;FA;;;SY)(A;ID;FA;;;BA)(A;ID;0x1200ab;;;LU)(A;ID;FR;;;AU)(A;ID;FR;;;LS)(A;ID;FR;;;NS)";

                // Validate changes
                dataCollectorSet.Commit("service\\" + alert.name, null, CommitMode.plaValidateOnly);
                // Commit changes
                dataCollectorSet.Commit("service\\" + alert.name, null, CommitMode.plaCreateOrModify);

                // Reached only after both commits succeed, so if either commit throws, the set is
                // never started.
                if (start) RunDataCollector(alert.name);
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
        }

        /// <summary>
        /// Starts the set only when PLA reports it as stopped. Calling this on a running set does
        /// nothing and logs nothing.
        /// </summary>
        public void RunDataCollector(string dataCollectorName)
        {
            try
            {
                var dataCollectorSet = new DataCollectorSetClass();
                dataCollectorSet.Query(dataCollectorName, null);

                if (dataCollectorSet.Status == DataCollectorSetStatus.plaStopped)
                {
                    // Lib Documentation: 
                    // https://msdn.microsoft.com/en-us/library/windows/desktop/aa371777(v=vs.85).aspx
                    // It's strange, but... https://msdn.microsoft.com/library/windows/desktop/jj690090(v=vs.85).aspx

                    // When the triggerData parameter is FALSE the data collector set will start recording data.

                    dataCollectorSet.start(false);

                    // AddEventLog looks for the start event that PLA has just logged. If that
                    // event is not there yet, its Last call throws and AddEventLog returns false,
                    // but that result is ignored here.
                    new EventLogBusiness(DataFactory).AddEventLog(dataCollectorName);
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }
        }

        /// <summary>
        /// Stops the set only if it is running. Any Query or Stop failure goes to ErrorHandler.
        /// </summary>
        public void StopDataCollector(string dataCollectorName)
        {
            try
            {
                var dataCollectorSet = new DataCollectorSetClass();
                dataCollectorSet.Query(dataCollectorName, null);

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

        /// <summary>
        /// Stops a running set before deleting it. Only COMException is caught here, and only the
        /// error code named in the comment below is swallowed, so removing an absent set does
        /// nothing. Every other error reaches the caller.
        /// </summary>
        public void RemoveDataCollector(string NameAlert)
        {
            try
            {
                var dataCollectorSet = new DataCollectorSetClass();
                dataCollectorSet.Query(NameAlert, null);

                if (dataCollectorSet.Status == DataCollectorSetStatus.plaRunning)
                {
                    dataCollectorSet.Stop(true);
                }
                dataCollectorSet.Delete();
            }
            // Ignore COMException of not found
            catch (COMException e)
            {
                if (e.ErrorCode != -2144337918) throw;
            }
        }
    }
}
