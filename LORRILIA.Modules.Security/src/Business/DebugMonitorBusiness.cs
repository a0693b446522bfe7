using System;
using System.Reflection;
using System.Xml;
using LORRILIA.Core;
using LORRILIA.Modules.Security.Entity;
using LORRILIA.Modules.Security.DataInterface;
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.Security.Business
{
    /// <summary>
    /// Retrive the information about the Debug Information
    /// </summary>
    internal class DebugMonitorBusiness : MonitorBusiness<DebugInfo>
    {
        private IDebugData debugData; 
        private static bool businessMockPathRetrieved = false;
        private static string businessMockPath = null;
        private static object debugLock = new object();

        public DebugMonitorBusiness( IDataFactory dataFactory ) : base( dataFactory )
        {
            debugData = dataFactory.GetDebugData();
        }

        #region MonitorBusiness<DebugInfo> Members

        protected override object GetMyLock()
        {
            return debugLock;
        }

        protected override DebugInfo GetInfo()
        {
            DebugInfo info = new DebugInfo();

            XmlDocument xmlDocument = null;
            if ( debugData != null )
            {
                xmlDocument = debugData.GetDebugXml();
            }
            if ( xmlDocument != null && xmlDocument["debug"] != null )
            {
                PropertyInfo[] infoProperties = typeof( DebugInfo ).GetProperties();

                foreach ( PropertyInfo infoProperty in infoProperties )
                {
                    try
                    {
                        if ( xmlDocument["debug"][infoProperty.Name] != null )
                        {
                            string valueString = xmlDocument["debug"][infoProperty.Name].InnerText;
                            if ( infoProperty.PropertyType.Equals( typeof( bool ) ) )
                            {
                                int result;
                                if ( int.TryParse( valueString, out result ) )
                                {
                                    infoProperty.SetValue( info, (result != 0), null );
                                }
                            }
                            else if ( infoProperty.PropertyType.Equals( typeof( int ) ) )
                            {
                                int result;
                                if ( int.TryParse( valueString, out result ) )
                                {
                                    infoProperty.SetValue( info, result, null );
                                }
                            }
                            else
                            {
                                infoProperty.SetValue( info, valueString, null );
                            }
                        }
                    }
                    catch ( Exception exception )
                    {
                        ErrorHandler.getInstance().Handle( exception );
                    }
                }
            }

            return info;
        }

        #endregion

        internal static string GetBusinessMockPath( IDataFactory dataFactory )
        {
            if ( !businessMockPathRetrieved )
            {
                // Only try to get the mock path once.
                businessMockPathRetrieved = true;
                try
                {
                    DebugMonitorBusiness debugMonitorBusiness = new DebugMonitorBusiness( dataFactory );
                    DebugInfo debugInfo = debugMonitorBusiness.GetInfo();
                    businessMockPath = debugInfo.BusinessMockPath;
                }
                catch ( Exception exception )
                {
                    ErrorHandler.getInstance().Handle( exception );
                    businessMockPath = null;
                }
            }
            return businessMockPath;
        }
    }
}
