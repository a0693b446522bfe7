/*
 * Holds process-wide state: request information per thread, a lazily created main alert list, and
 * a cached copy of the alerts from the alert file. Request information lives in a dictionary keyed
 * by Thread, guarded by its own lock. The cached alert list is loaded through AlertFileWriter on
 * first access and afterwards changed only in memory.
 */
using LORRILIA.Core.Alerts;
using LORRILIA.Core.EntityDefs;
using System.Collections.Generic;
using System.Threading;

namespace LORRILIA.Core.Helper
{
    public class StaticFields
    {
        private static readonly object mainAlertLock = new object();

        private readonly static object requestInfoLock = new object();
        /// <summary>
        /// An entry stays until RemoveCurrentRequestInformation runs on that thread. Assigning null
        /// through the setter stores a null entry rather than removing the key.
        /// </summary>
        private readonly static Dictionary<Thread, RequestInformation> requestInformation = new Dictionary<Thread, RequestInformation>();
        public static RequestInformation CurrentRequestInformation
        {
            get
            {
                if (Thread.CurrentThread == null)
                {
                    return null;
                }
                lock (requestInfoLock)
                {
                    RequestInformation info;
                    return requestInformation.TryGetValue(Thread.CurrentThread, out info) ? info : null;
                }
            }
            set
            {
                if (Thread.CurrentThread == null)
                {
                    return;
                }
                lock (requestInfoLock)
                {
                    requestInformation[Thread.CurrentThread] = value;
                }
            }
        }

        public static void RemoveCurrentRequestInformation()
        {
            if (Thread.CurrentThread == null)
            {
                return;
            }
            // This unlocked check is only a shortcut; the key is checked again under the lock
            // before it is removed.
            if (!requestInformation.ContainsKey(Thread.CurrentThread))
            {
                return;
            }
            lock (requestInfoLock)
            {
                if (!requestInformation.ContainsKey(Thread.CurrentThread))
                {
                    return;
                }
                requestInformation.Remove(Thread.CurrentThread);
            }
        }
        public static void ClearMainAlerts()
        {
            lock (mainAlertLock)
            {
                // The next MainAlerts read creates a fresh empty list, because the getter replaces
                // null.
                MainAlerts = null;
            }
        }

        private static List<Alert> mainAlerts;

        private static List<Alert> MainAlerts
        {
            get
            {
                if (mainAlerts == null)
                {
                    mainAlerts = new List<Alert>();
                }
                return mainAlerts;
            }
            set
            {
                mainAlerts = value;
            }
        }

        private static List<Alert> alertsXML;

        /// <summary>
        /// The list is loaded from the alert file on the first read, and again after it has been
        /// set to null. Whatever GetAlertList returned stays cached, even if it is empty or
        /// partial.
        /// </summary>
        public static List<Alert> AlertsXML
        {
            get
            {
                if (alertsXML == null)
                {
                    alertsXML = AlertFileWriter.GetAlertList();
                }
                return alertsXML;

            }
            set
            {
                alertsXML = value;
            }
        }
        public static void UpdateAlertsXMLList(string alertID, int index)
        {
            // An empty cache is discarded, so the AlertsXML read on the next line reloads the
            // file.
            if (AlertsXML.Count == 0)
            {
                AlertsXML = null;
            }
            // Only the cached Alert changes and the file is not rewritten; an unknown id does
            // nothing.
            Alert alertXML = AlertsXML.Find(x => StringHelper.Equals(x.Id, alertID));
            if (alertXML != null)
            {
                alertXML.RemindMeType = index;
            }
        }

    }
}
