/*
 * Reads debug override values from an XML document supplied by IDebugData and copies the children
 * of its debug element onto DebugInfo properties of the same name, using reflection.
 * MonitorBusiness caches the result. InitialValuesMonitorBusiness prefers its SerialNumber and
 * Product when they are set, and GetBusinessMockPath gives MonitorBusiness the folder it searches
 * for JSON files.
 */
using LORRILIA.Core;
using LORRILIA.Modules.Checkup.Aspect;
using LORRILIA.Modules.Checkup.DataInterface;
using LORRILIA.Modules.Checkup.Entity;
using LORRILIA.Modules.Checkup.Entity.Attribute;
using System;
using System.Reflection;

namespace LORRILIA.Modules.Checkup.Business
{
    [CanExecuteAttribute]
    [LogAspect]
    class DebugMonitorBusiness : MonitorBusiness<DebugInfo>
    {
        private IDebugData debugData;
        private static bool businessMockPathRetrieved = false;
        private static string businessMockPath = null;
        private static object debugLock = new object();

        public DebugMonitorBusiness(IDataFactory dataFactory) : base(dataFactory)
        {
            debugData = dataFactory.GetDebugData();
        }

        protected override object GetMyLock()
        {
            return debugLock;
        }

        /// <summary>
        /// Returns default values when there is no data source, no document or no debug element. A
        /// bool property accepts only an integer: "0" gives false and "2" gives true, while "true"
        /// is ignored. An int property takes a parsed integer, and any other property receives the
        /// raw text. A failure on one property is reported and the loop moves on to the next.
        /// </summary>
        protected override DebugInfo GetInfo()
        {
            DebugInfo info = new DebugInfo();

            var xmlDebugFile = (debugData != null) ? debugData.GetDebugXml() : null;

            if (xmlDebugFile != null && xmlDebugFile["debug"] != null)
            {
                PropertyInfo[] properties = typeof(DebugInfo).GetProperties();

                foreach (PropertyInfo property in properties)
                {
                    try
                    {
                        if (xmlDebugFile["debug"][property.Name] != null)
                        {
                            var value = xmlDebugFile["debug"][property.Name].InnerText;

                            if (property.PropertyType.Equals(typeof(bool)))
                            {
                                int retBool;
                                if (int.TryParse(value, out retBool))
                                {
                                    property.SetValue(info, retBool != 0, null);
                                }
                            }
                            else if (property.PropertyType.Equals(typeof(int)))
                            {
                                int ret;
                                if (int.TryParse(value, out ret))
                                {
                                    property.SetValue(info, ret, null);
                                }
                            }
                            else
                            {
                                property.SetValue(info, value, null);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        ErrorHandler.getInstance().Handle(e);
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// Looks up the path once per process and afterwards returns the stored value, even when it
        /// is null. The flag is set before the lookup, so a failure also marks the path as
        /// retrieved and leaves it null. This method calls GetInfo directly, skipping the cache and
        /// the JSON lookup, because that lookup itself calls this method.
        /// </summary>
        internal static string GetBusinessMockPath(IDataFactory dataFactory)
        {
            if (businessMockPathRetrieved)
                return businessMockPath;

            businessMockPathRetrieved = true;

            try
            {
                var debugMonitor = new DebugMonitorBusiness(dataFactory);
                var debugInfo = debugMonitor.GetInfo();

                businessMockPath = debugInfo.BusinessMockPath;
            }
            catch (Exception e)
            {
                ErrorHandler.getInstance().Handle(e);

                businessMockPath = null;
            }

            return businessMockPath;
        }
    }
}
