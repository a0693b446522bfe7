// Stand-in for the maker's ThinkStationSIOMonitor.exe, which, started with "-sync", copies the events
// of the ThinkStation Super-I/O chip into the event log "Evritra-ThinkStation SIO", where SystemMonitorData reads them.
// The chip's events come from the file named by the environment variable LORRILIA_SIO_DATA, one event a line:
// "<4-character code> <date and time>", e.g. "A1B2 2024-01-15 10:30:00". Each event is written, once, through
// the classic EventLog (under Mono: the store MONO_EVENTLOG_TYPE names), with 16 bytes of data: the date and time as
// BCD yyMMddHHmmss (6 bytes), the code in ASCII (4 bytes), 6 zero bytes.
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ThinkStationSIOMonitor
{
    internal static class Program
    {
        private const string SIO_EVENT_LOG_NAME = "Evritra-ThinkStation SIO";
        private const string SIO_EVENT_SOURCE = "ThinkStationSIOMonitor";
        private const int SIO_EVENT_ID = 1;

        private static int Main(string[] args)
        {
            string dataFile = Environment.GetEnvironmentVariable("LORRILIA_SIO_DATA");
            if (!args.Any(a => a.Trim().TrimStart('-').Equals("sync", StringComparison.OrdinalIgnoreCase)) || string.IsNullOrEmpty(dataFile))
            {
                Console.Error.WriteLine("Usage: LORRILIA_SIO_DATA=<events file> ThinkStationSIOMonitor.exe -sync");
                return 2;
            }

            if (!EventLog.SourceExists(SIO_EVENT_SOURCE))
            {
                EventLog.CreateEventSource(SIO_EVENT_SOURCE, SIO_EVENT_LOG_NAME);
            }
            var logged = new EventLog(SIO_EVENT_LOG_NAME).Entries.Cast<EventLogEntry>()
                .Select(e => BitConverter.ToString(e.Data ?? new byte[0])).ToList();
            foreach (string line in File.ReadAllLines(dataFile))
            {
                string[] fields = line.Trim().Split(new[] { ' ' }, 2);
                if (fields.Length < 2 || fields[0].Length != 4)
                {
                    continue;
                }
                DateTime time = DateTime.Parse(fields[1], CultureInfo.InvariantCulture);
                byte[] data = new byte[16];
                string bcd = time.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture);
                for (int i = 0; i < 6; i++)
                {
                    data[i] = Convert.ToByte(bcd.Substring(i * 2, 2), 16);
                }
                Encoding.ASCII.GetBytes(fields[0], 0, 4, data, 6);
                if (!logged.Contains(BitConverter.ToString(data)))
                {
                    EventLog.WriteEntry(SIO_EVENT_SOURCE, fields[0], EventLogEntryType.Information, SIO_EVENT_ID, 0, data);
                    logged.Add(BitConverter.ToString(data));
                }
            }
            return 0;
        }
    }
}
