/*
 * Creates, starts, stops and deletes Windows Performance Logs and Alerts data collector sets
 * through the PLA COM interfaces, each set holding one alert collector. Each method builds a fresh
 * DataCollectorSetClass and, except when creating, loads an existing set by name with Query before
 * acting on it. Starting a set also writes an event log entry through EventLogBusiness, which
 * reuses the injected data factory. Failures in add, run and stop go to the shared ErrorHandler,
 * while removal ignores only the not-found COM error and lets every other exception escape.
 */
using System;
using System.Runtime.InteropServices;

using LORRILIA.Core;
using LORRILIA.Modules.Diagnostic.DataInterface;
using PlaLibrary;

namespace LORRILIA.Modules.Diagnostic.Business
{
    /// <summary>
    /// Class that contains business methods for Data Collector.
    /// </summary>
    internal class DataCollectorBusiness
    {
        /// <summary>
        /// COM error code returned when the data collector set does not exist.
        /// </summary>
        private const int DATA_COLLECTOR_SET_NOT_FOUND = unchecked((int)0x80300002);

        /// <summary>
        /// Gets or Set the instance of IDataFactory.
        /// </summary>
        private IDataFactory DataFactory
        {
            get;
            set;
        }
        
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="dataFactory">Instace of IDataFactory.</param>
        public DataCollectorBusiness(IDataFactory dataFactory)
        {
            // Kept only to hand to EventLogBusiness when a set is started.
            this.DataFactory = dataFactory;
        }

        /// <summary>
        /// Use this method to add new Data Collector.
        /// </summary>
        /// <param name="dataCollectorName">Alert name.</param>
        /// <param name="threshold">Threshold to activate the alert.</param>
        /// <param name="sampleInterval">Sample Interval of the data collector.</param>
        /// <param name="start">true to start the alert; otherwise, false.</param>
        public void AddDataCollector(string dataCollectorName, string threshold, UInt32 sampleInterval, Boolean start)
        {
            try
            {
                // The new set exists only in memory until the Commit calls below; the alert
                // collector is created from the set's own collection and then added to it.
                IDataCollectorSet dataCollectorSet = new DataCollectorSetClass();
                IAlertDataCollector alertDataCollector = (IAlertDataCollector)dataCollectorSet.DataCollectors.CreateDataCollector(DataCollectorType.plaAlert);
                alertDataCollector.name = dataCollectorName;
                alertDataCollector.EventLog = true;
                dataCollectorSet.DisplayName = alertDataCollector.name;
                dataCollectorSet.Description = alertDataCollector.name;
                dataCollectorSet.DataCollectors.Add(alertDataCollector);
                
                // Exactly one threshold is stored, and its text is passed through unchanged.
                alertDataCollector.AlertThresholds = new string[] { threshold};
                // The alert triggers the set that carries its own name, which is the set being
                // created here.
                alertDataCollector.TriggerDataCollectorSet = alertDataCollector.name;
                alertDataCollector.SampleInterval = sampleInterval;
                dataCollectorSet.SubdirectoryFormatPattern = @"yyyyMMdd\-NNNNNN";

                dataCollectorSet.Keywords = new string[] { alertDataCollector.name};
                dataCollectorSet.Security = "O:BAG:S-1-5-21-3157723417-3947728166-1804243203-513D:AI(A;;FA;;;SY)(A;;FA;;;BA)(A;;FR;;;LU)(A;;0x1301ff;;;S-1-5-80-2661322625-712705077-2999183737-3043590567-590698655)(A;ID;FA;;;SY)(A;ID;FA;;;BA)(A;ID;0x1200ab;;;LU)(A;ID;FR;;;AU)(A;ID;FR;;;LS)(A;ID;FR;;;NS)";

                // The validate-only commit makes PLA check the definition and throw before
                // anything is written; the second call then creates the set, or modifies one
                // already stored under the same name.
                dataCollectorSet.Commit(@"service\" + alertDataCollector.name, null, CommitMode.plaValidateOnly);
                dataCollectorSet.Commit(@"service\" + alertDataCollector.name, null, CommitMode.plaCreateOrModify);
                
                // Starting goes by name through RunDataCollector, which reloads the committed set.
                if (start == true)
                {
                    this.RunDataCollector(alertDataCollector.name);
                }
            }
            catch (Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
            }
        }

        public void RunDataCollector(string dataCollectorName)
        {
            try
            {
                IDataCollectorSet dataCollectorSet = new DataCollectorSetClass();
                dataCollectorSet.Query(dataCollectorName, null);
                // Only a stopped set is started, so calling this on a running set changes nothing
                // and writes no event log entry.
                if (dataCollectorSet.Status == DataCollectorSetStatus.plaStopped)
                {
                    dataCollectorSet.start(false);
                    EventLogBusiness eventLogBusiness = new EventLogBusiness(this.DataFactory);
                    // The log entry is written after the start request;
                    // EventLogBusiness.AddEventLog catches its own failures and reports them to
                    // ErrorHandler.
                    eventLogBusiness.AddEventLog(dataCollectorName);
                }
            }
            catch (Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
            }
        }

        /// <summary>
        /// Use this method to stop running Data Collector.
        /// </summary>
        /// <param name="dataCollectorName">Data Collector name.</param>
        public void StopDataCollector(string dataCollectorName)
        {
            try
            {
                IDataCollectorSet dataCollectorSet = new DataCollectorSetClass();
                dataCollectorSet.Query(dataCollectorName, null);
                // Stopping a set that is not running does nothing.
                if (dataCollectorSet.Status == DataCollectorSetStatus.plaRunning)
                {
                    dataCollectorSet.Stop(true);
                }
            }
            catch (Exception exception)
            {
                ErrorHandler.getInstance().Handle(exception);
            }
        }

        /// <summary>
        /// Use this method to remove Data Collector.
        /// </summary>
        /// <param name="NameAlert">Alert name.</param>
        public void RemoveDataCollector(string NameAlert)
        {
            try
            {
                IDataCollectorSet dataCollectorSet = new DataCollectorSetClass();
                dataCollectorSet.Query(NameAlert, null);
                // A running set is stopped first, so Delete is called on an idle set.
                if (dataCollectorSet.Status == DataCollectorSetStatus.plaRunning)
                {
                    dataCollectorSet.Stop(true);
                }
                dataCollectorSet.Delete();
            }
            catch (COMException exception)
            {
                // Only the not-found COM code is swallowed, so removing an absent set is a no-op;
                // other COM errors are rethrown with their stack, and non-COM exceptions are not
                // caught here.
                if (exception.ErrorCode != DATA_COLLECTOR_SET_NOT_FOUND)
                {
                    throw;
                }
            }
        }
    }
}
