/*
 * Builds a WQL SELECT from property names, a class name and an optional filter, then runs it
 * against the local root\CIMV2 namespace. Each result object comes back as a dictionary of only
 * the requested properties. Failures are logged and handed to the shared error handler instead of
 * being thrown.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace LORRILIA.Core.Windows
{
    public class WMI
    {
        private const string BASE_QUERY = "SELECT {0} FROM {1}{2}";
        private const string WHERE = " WHERE {0}";
        private const string WMI_SCOPE = "root\\CIMV2";
        private const string COMMA = ",";
        /// <summary>
        /// WMI class name that follows FROM in every query this instance runs.
        /// </summary>
        private string table;

        public WMI(string table)
        {
            this.table = table;
        }

        public List<Dictionary<string, object>> Query(string[] properties)
        {
            return Query(properties, null);
        }

        /// <summary>
        /// Example: properties {Name, Size}, table Win32_LogicalDisk and conditions "DriveType = 3"
        /// give SELECT Name,Size FROM Win32_LogicalDisk WHERE DriveType = 3; null or empty
        /// conditions drop the WHERE clause.
        /// </summary>
        public List<Dictionary<string, object>> Query(string[] properties, string conditions)
        {
            List<Dictionary<string, object>> data = new List<Dictionary<string, object>> { };
            string select = string.Join(COMMA, properties);
            string where = string.IsNullOrEmpty(conditions) ? string.Empty : string.Format(WHERE, conditions);
            string query = string.Format(BASE_QUERY, select, table, where);

            try
            {
                ManagementObjectSearcher search = new ManagementObjectSearcher(WMI_SCOPE, query);
                Dictionary<string, object> row;
                foreach (ManagementObject object_new in search.Get())
                {
                    row = new Dictionary<string, object>();
                    foreach (string propertyName in properties)
                    {
                        // Every row uses the requested names as keys, even when the value read is
                        // null.
                        row[propertyName] = object_new[propertyName];
                    }
                    data.Add(row);
                }
            }
            catch (Exception ex)
            {
                // Rows read before a failure stay in the list, so callers may get partial results,
                // or an empty list if the query fails before the first row.
                Logger.GetInstance().Error(new object[]
                {
                    "Error while trying to query WMI",
                    query
                });
                ErrorHandler.getInstance().Handle(ex);
            }

            return data;
        }
    }
}
