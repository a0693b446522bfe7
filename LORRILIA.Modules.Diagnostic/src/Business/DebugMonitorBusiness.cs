using System;
using System.Reflection;
using System.Xml;

using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Diagnostic.Entity;
using LORRILIA.Modules.Diagnostic.DataInterface;

namespace LORRILIA.Modules.Diagnostic.Business
{
    /// <summary>
    /// Class that contains business methods for DebugMonitor.
    /// </summary>
    internal class DebugMonitorBusiness : MonitorBusiness<DebugInfo>
    {
        /// <summary>
        /// Lock to guarantee one instance of debugInfo.
        /// </summary>
        private static object debugLock = new object();
        
        /// <summary>
        /// The debug data object.
        /// </summary>
        private IDebugData debugData;
        
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// <param name="dataFactory">Instace of IDataFactory.</param>
        public DebugMonitorBusiness(IDataFactory dataFactory) : base (dataFactory)
        {
            debugData = dataFactory.GetDebugData();
        }
        
        /// <summary>
        /// Returns lock transactions.
        /// </summary>
        /// <returns>Lock object.</returns>
        protected override object GetMyLock()
        {
            // The lock is static, so all instances of this class share one lock.
            return debugLock;
        }
        
        /// <summary>
        /// Get Debug Info.
        /// </summary>
        /// <returns>DebugInfo Object.</returns>
        protected override DebugInfo GetInfo()
        {
            // A default DebugInfo is returned when there is no data object, no XML, or no "debug"
            // root element.
            DebugInfo debugInfo = new DebugInfo();
            XmlDocument debugXml = null;
            
            // Retrieving debug xml to get business mockpath.
            if(debugData != null)
            {
                debugXml= debugData.GetDebugXml();
            }
            
            if (debugXml != null && debugXml["debug"] != null)
            {
                // Each public property of DebugInfo is filled from the child of "debug" with
                // exactly the same element name. Properties with no matching element keep their
                // defaults.
                PropertyInfo[] properties = typeof(DebugInfo).GetProperties();
                foreach (PropertyInfo property in properties)
                {
                    try
                    {
                        // Setting the values of Debug informations if its not null
                        if (debugXml["debug"][property.Name] != null)
                        {
                            string infoName = debugXml["debug"][property.Name].InnerText;
                            int convertedInfo;
                            
                            // Some settings from the debug xml file need to be returned a boolean
                            if (property.PropertyType.Equals(typeof(Boolean)))
                            {
                                // Text that is not an integer, such as "true", leaves the property
                                // at its default. "2" gives true and "0" gives false.
                                if (Int32.TryParse(infoName, out convertedInfo))
                                {
                                    // The file stores booleans as numbers: 0 is false, any other value is true.
                                    if (convertedInfo == 0)
                                        property.SetValue(debugInfo, false, null);
                                    else
                                        property.SetValue(debugInfo, true, null);
                                }
                            }
                            else if (property.PropertyType.Equals(typeof(Int32)))
                            {
                                if (Int32.TryParse(infoName, out convertedInfo))
                                {
                                    property.SetValue(debugInfo, convertedInfo, null);
                                }
                            }
                            else
                            {
                                // Storing the values of the settings.
                                property.SetValue(debugInfo, infoName, null);
                            }
                        }
                    }
                    catch (Exception generalException)
                    {
                        // A failure on one property is reported, and the loop goes on with the
                        // remaining properties.
                        ErrorHandler.getInstance().Handle(generalException);
                    }
                }
            }
            return debugInfo;
        }
        
        // Remembering the value of businessMockPath not necessary to open
        // the same file for retrieving the same information.
        #region BusinessMockPathTreatement
        /// <summary>
        /// Flag to guarantee one read in file to return 
        /// businessMockPath.
        /// </summary>
        private static bool businessMockPathRetrieved = false;
        
        /// <summary>
        /// The variable to store and prevent multiple accesses to the file.
        /// </summary>
        private static string businessMockPath = null;

        /// <summary>
        /// Get the business mock path.
        /// </summary>
        /// <param name="dataFactory">The value to the data factory.</param>
        /// <returns>The value of business mock path.</returns>
        internal static string GetBusinessMockPath(IDataFactory dataFactory)
        {
            // The flag is set before the read, so the file is read at most once. After an
            // exception, the stored null is returned on every later call.
            if (businessMockPathRetrieved == false)
            {
                businessMockPathRetrieved = true;
                try
                {
                    // The instance exists only to run GetInfo once; everything except
                    // BusinessMockPath is discarded.
                    DebugMonitorBusiness temporary = new DebugMonitorBusiness(dataFactory);
                    DebugInfo debugInfo = temporary.GetInfo();
                
                    businessMockPath = debugInfo.BusinessMockPath;
                }
                catch (Exception generalException)
                {
                    ErrorHandler.getInstance().Handle(generalException);
                    businessMockPath = null;
                }
            }
            return businessMockPath;
        }
        #endregion
    }
}
