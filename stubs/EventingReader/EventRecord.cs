// Stand-in for System.Diagnostics.Eventing.Reader.EventRecord, which Mono's runtime lacks: one entry of a
// log in Mono's local event log store (System.Diagnostics.EventLogEntry), seen as Windows shows an event.
// ToXml gives the event's XML: System/Provider@Name (source), EventID, Level, TimeCreated@SystemTime (UTC),
// EventRecordID (index), Channel (log), Computer; EventData/Data (the entry's strings) and EventData/Binary
// (its data, in hex). Mono's store keeps no process id, so ProcessId is null and there is no Execution element.
using System.Linq;
using System.Xml.Linq;

namespace System.Diagnostics.Eventing.Reader
{
    internal class EventRecord
    {
        private readonly string xml;

        internal EventRecord(string logName, EventLogEntry entry)
        {
            TimeCreated = DateTime.SpecifyKind(entry.TimeGenerated, DateTimeKind.Local);
            XElement eventData = new XElement("EventData", entry.ReplacementStrings.Select(s => new XElement("Data", s)));
            if (entry.Data != null && entry.Data.Length > 0)
            {
                eventData.Add(new XElement("Binary", BitConverter.ToString(entry.Data).Replace("-", "")));
            }

            xml = new XElement("Event",
                new XElement("System",
                    new XElement("Provider", new XAttribute("Name", entry.Source)),
                    new XElement("EventID", entry.InstanceId & 0xFFFF),
                    new XElement("Level", Level(entry.EntryType)),
                    new XElement("TimeCreated", new XAttribute("SystemTime", TimeCreated.Value.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fffffff'Z'"))),
                    new XElement("EventRecordID", entry.Index),
                    new XElement("Channel", logName),
                    new XElement("Computer", entry.MachineName)),
                eventData).ToString(SaveOptions.DisableFormatting);
        }

        public int? ProcessId
        {
            get { return null; }
        }

        public DateTime? TimeCreated { get; }

        public string ToXml()
        {
            return xml;
        }

        private static int Level(EventLogEntryType type)
        {
            switch (type)
            {
                case EventLogEntryType.Error: return 2;
                case EventLogEntryType.Warning: return 3;
                case EventLogEntryType.Information: return 4;
                default: return 0;
            }
        }
    }
}
