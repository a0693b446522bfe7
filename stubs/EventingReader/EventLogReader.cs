// Stand-in for System.Diagnostics.Eventing.Reader.EventLogReader, which Mono's runtime lacks. It reads the named
// log from Mono's local event log store, which the classic System.Diagnostics.EventLog writes when
// MONO_EVENTLOG_TYPE=local (store in /var/lib/mono/eventlog) or local:<folder> (a folder per log, a file per
// entry). Mono's default backend keeps nothing, so every log reads empty there; a log missing from the store
// reads empty too (on Windows the logs the callers read always exist). Events come oldest first.
// The query is the XPath form the callers pass, alone or in a <QueryList><Query><Select Path="log">, and is
// matched against each event's XML (EventRecord.ToXml); timediff(@SystemTime) is the event's age in ms.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.XPath;

namespace System.Diagnostics.Eventing.Reader
{
    internal class EventLogReader : IDisposable
    {
        private readonly IEnumerator<EventRecord> records;

        public EventLogReader(EventLogQuery eventQuery)
        {
            records = Read(eventQuery.Path, eventQuery.Query).GetEnumerator();
        }

        public EventRecord ReadEvent()
        {
            return records.MoveNext() ? records.Current : null;
        }

        public void Dispose()
        {
            records.Dispose();
        }

        private static List<EventRecord> Read(string path, string query)
        {
            if (query != null && query.TrimStart().StartsWith("<QueryList", StringComparison.Ordinal))
            {
                XmlDocument queryList = new XmlDocument();
                queryList.LoadXml(query);
                XmlElement select = (XmlElement)queryList.SelectSingleNode("QueryList/Query/Select");
                path = select.GetAttribute("Path");
                query = select.InnerText.Trim();
            }

            List<EventRecord> result = new List<EventRecord>();
            if (!EventLog.Exists(path))
            {
                return result;
            }

            using (EventLog log = new EventLog(path))
            {
                foreach (EventLogEntry entry in log.Entries)
                {
                    EventRecord record = new EventRecord(path, entry);
                    if (query == null || query == "*" || Matches(record, query))
                    {
                        result.Add(record);
                    }
                }
            }
            return result;
        }

        private static bool Matches(EventRecord record, string query)
        {
            long age = (long)(DateTime.UtcNow - record.TimeCreated.Value.ToUniversalTime()).TotalMilliseconds;
            XPathNavigator navigator = new XPathDocument(new StringReader(record.ToXml())).CreateNavigator();
            return navigator.Select(query.Replace("timediff(@SystemTime)", age.ToString(CultureInfo.InvariantCulture))).MoveNext();
        }
    }
}
