/*
 * Reads debug settings from an XML document supplied by the data factory and maps them by
 * reflection onto a DebugInfo, keeping one of them, BusinessMockPath, in static state. GetInfo
 * matches each public DebugInfo property to a child element of the root debug element with the
 * same name. GetBusinessMockPath builds its own instance once to read that value. The static
 * debugLock is the object handed to the MonitorBusiness base through GetMyLock.
 */
using System;
using LORRILIA.Modules.SystemInformation.Entity;
using LORRILIA.Modules.SystemInformation.DataInterface;
using LORRILIA.Core;
using System.Xml;
using System.Reflection;
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.SystemInformation.Business
{
    class DebugMonitorBusiness : MonitorBusiness<DebugInfo>
    {
        private IDebugData debugData;

        public DebugMonitorBusiness(IDataFactory dataFactory)
            : base(dataFactory)
        {
            debugData = dataFactory.GetDebugData();
        }

        protected override object GetMyLock()
        {
            return debugLock;
        }

        protected override DebugInfo GetInfo()
        {
            DebugInfo debugInfo = new DebugInfo();

            XmlDocument debugXml = null;
            if (debugData != null)
                debugXml = debugData.GetDebugXml();

            // Without a data source, a document or a root debug element, every property keeps its
            // default.
            if (debugXml != null && debugXml["debug"] != null)
            {
                PropertyInfo[] propertyInfoList = typeof(DebugInfo).GetProperties();

                foreach (PropertyInfo propertyInfo in propertyInfoList)
                {
                    try
                    {
                        if (debugXml["debug"][propertyInfo.Name] != null)
                        {
                            string value = debugXml["debug"][propertyInfo.Name].InnerText;

                            // Boolean properties, nullable or not, expect an integer: 0 gives
                            // false and any other integer true, so "1" or "-3" set true, while
                            // "true" fails TryParse and leaves the property unchanged.
                            if (propertyInfo.PropertyType.Equals(typeof(bool))
                                || propertyInfo.PropertyType.Equals(typeof(bool?)))
                            {
                                int boolValue;
                                if (int.TryParse(value, out boolValue))
                                    propertyInfo.SetValue(debugInfo, boolValue != 0, null);
                            }
                            else if (propertyInfo.PropertyType.Equals(typeof(int)))
                            {
                                int intValue;
                                if (int.TryParse(value, out intValue))
                                    propertyInfo.SetValue(debugInfo, intValue, null);
                            }
                            else
                            {
                                // Any other property type receives the raw text; because each
                                // property has its own try, one failing assignment is reported and
                                // the remaining properties still load.
                                propertyInfo.SetValue(debugInfo, value, null);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ErrorHandler.getInstance().Handle (ex);
                    }
                }
            }

            return debugInfo;
        }

        private static bool businessMockPathRetrieved = false;
        private static string businessMockPath = null;
        private static Object debugLock = new Object();
        internal static string GetBusinessMockPath(IDataFactory dataFactory)
        {
            // The flag is set before the read, so a failed or null result is cached as null and
            // not retried for the life of the process.
            if (!businessMockPathRetrieved)
            {
                businessMockPathRetrieved = true;
                try
                {
                    DebugMonitorBusiness debugMonitorBusiness = new DebugMonitorBusiness(dataFactory);
                    DebugInfo debugInfo = debugMonitorBusiness.GetInfo();
                    businessMockPath = debugInfo.BusinessMockPath;
                }
                catch (Exception ex)
                {
                    ErrorHandler.getInstance().Handle(ex);
                    businessMockPath = null;
                }
            }

            return businessMockPath;
        }
    }
}
