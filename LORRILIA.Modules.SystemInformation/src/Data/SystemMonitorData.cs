/*
 * Loads a catalog of Super I/O codes from SuperIOCodes.xml in the application folder. It reads
 * every record of a dedicated Windows event log and decodes each record's hex payload into a
 * four-character code and a timestamp. It resolves codes against the catalog, where an underscore
 * in a catalog key matches any single character. IndexSIOCodes builds the dictionary that
 * FindSIOCodeInfo searches, and ReadSuperIOEvents produces the codes to look up.
 * ForceNewEventsRetrieval runs a monitor program with -sync and waits for it to exit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using LORRILIA.Core;
using LORRILIA.Modules.SystemInformation.DataInterface;
using LORRILIA.Modules.SystemInformation.Entity;

namespace LORRILIA.Modules.SystemInformation.Data
{
    class SystemMonitorData : ISystemMonitorData
    {
        public const string SUPER_IO_CODES_FILENAME = "SuperIOCodes.xml";
        /// <summary>
        /// Name of the event log that HasSuperIOEventLog checks and ReadSuperIOEvents opens.
        /// </summary>
        private const string SIO_EVENT_LOG_NAME = "Evritra-ThinkStation SIO";

        /// <summary>
        /// A missing or unreadable file gives an empty dictionary. A malformed item is logged and
        /// skipped on its own, and an item repeating an earlier code overwrites it.
        /// </summary>
        public Dictionary<string, SIOCodeInfo> IndexSIOCodes()
        {
            Dictionary<string, SIOCodeInfo> codes = new Dictionary<string, SIOCodeInfo>();
            XmlDocument xmlDoc = new XmlDocument();
            string filePath = "";
            XmlNodeList codeNodes = null;
            SIOCodeInfo codeInfo = null;

            try
            {
                filePath = Path.Combine(Util.LORRILIAAppPath, SUPER_IO_CODES_FILENAME);
                xmlDoc.Load(filePath);
                // Each codes/item element needs a code attribute and tag/description, type and
                // category children. A missing one makes an indexer return null and the item's try
                // block throw.
                codeNodes = xmlDoc.SelectNodes("codes/item");
            }
            catch (Exception ex)
            {
                Logger.getInstance().error("Error while reading the", SUPER_IO_CODES_FILENAME, ex);
                codeNodes = null;
            }

            if (codeNodes != null)
            {
                foreach (XmlNode codeNode in codeNodes)
                {
                    try
                    {
                        codeInfo = new SIOCodeInfo();
                        codeInfo.Code = codeNode.Attributes["code"].Value;
                        codeInfo.Description = codeNode["tag"]["description"].InnerText;
                        // Type and category are plain integers cast to the enums, so a number with
                        // no named member is kept as is.
                        codeInfo.Type = (SIOTypeEnum)Convert.ToInt32(codeNode["type"].InnerText);
                        codeInfo.Category = (SIOCategoryEnum)Convert.ToInt32(codeNode["category"].InnerText);
                        codes[codeInfo.Code] = codeInfo;
                    }
                    catch (Exception ex)
                    {
                        Logger.getInstance().error(ex);
                    }
                }
            }
            return codes;
        }

        /// <summary>
        /// Returns a copy of the matching catalog entry, or a sio_invalid placeholder with
        /// ReturnCode INVALID when nothing matches. If an exception occurs, e.g. a null code or
        /// dictionary, it is logged and null is returned.
        /// </summary>
        public SIOCodeInfo FindSIOCodeInfo(string code, Dictionary<string, SIOCodeInfo> codes)
        {
            SIOCodeInfo info = null;
            try
            {
                IEnumerable<KeyValuePair<string, SIOCodeInfo>> codesToSearch = codes;
                // Prefilter on the first two characters, e.g. code "AB12" only tests keys starting
                // with "AB". The comparison is literal and case-sensitive, so keys whose first two
                // characters are underscores or differ in case are not tested.
                if (code.Length >= 2)
                {
                    codesToSearch = codes.Where(c => c.Key.StartsWith(code.Substring(0, 2)));
                }
                // The loop does not stop at a match, so when several patterns fit, the last one
                // enumerated wins.
                foreach (KeyValuePair<string, SIOCodeInfo> pair in codesToSearch)
                {
                    if (SystemMonitorData.DoCodesMatch(code, pair.Key))
                    {
                        info = pair.Value.Clone();
                        // The result keeps the matched pattern in CodeWithWildcards and the
                        // concrete event code in Code.
                        info.CodeWithWildcards = pair.Key;
                        info.Code = code;
                    }
                }

                if (info == null)
                {
                    info = new SIOCodeInfo
                    {
                        Code = code,
                        Description = "sio_invalid",
                        Type = SIOTypeEnum.NONE,
                        Category = SIOCategoryEnum.NONE,
                        ReturnCode = SIOCodeInfo.SIOCodeInfoReturnCode.INVALID
                    };
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().error(ex);
            }
            return info;
        }

        /// <summary>
        /// Same-length strings are compared position by position, ignoring case, and an underscore
        /// in the pattern matches any one character. E.g. "0a1F" against "0A_f" is true, while
        /// "0A1" against "0A1F" fails on length. A null in either argument gives false.
        /// </summary>
        public static bool DoCodesMatch(string code, string pattern)
        {
            bool result = false;
            if (code != null && pattern != null && code.Length == pattern.Length)
            {
                result = true;
                for (int i = 0; i < pattern.Length && result != false; i++)
                {
                    char c = char.ToLowerInvariant(code[i]);
                    char p = char.ToLowerInvariant(pattern[i]);
                    // Only the pattern's underscore is a wildcard; an underscore in the code must
                    // meet an underscore in the pattern.
                    if (p != '_' && p != c)
                    {
                        result = false;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reads the whole log from the first record every time and returns an empty list when the
        /// log does not exist.
        /// </summary>
        public List<SIOEvent> ReadSuperIOEvents()
        {
            List<SIOEvent> events = new List<SIOEvent>();

            if (HasSuperIOEventLog())
            {
                EventLogQuery eventLogQuery = new EventLogQuery(SIO_EVENT_LOG_NAME, PathType.LogName);

                try
                {
                    EventLogReader eventReader = new EventLogReader(eventLogQuery);
                    EventRecord eventLog = eventReader.ReadEvent();
                    while (eventLog != null)
                    {
                        try
                        {
                            string xmlEvent = eventLog.ToXml();
                            string dataInHex = ReadDataFromXml(xmlEvent);
                            // Only payloads of exactly 32 hex characters are decoded. Characters 0
                            // to 11 are a timestamp, 12 to 19 are the code, and the last 12 are
                            // not read. The empty string returned on a parse failure is skipped
                            // here.
                            if (dataInHex != null && dataInHex.Length == 32)
                            {
                                // The six two-digit fields are year, month, day, hour, minute and
                                // second.
                                DateTime? timestamp = StringToDateTime(dataInHex.Substring(0, 12));
                                if (timestamp == null)
                                {
                                    // When the embedded timestamp does not parse, the record's own
                                    // TimeCreated value is used instead.
                                    timestamp = ReadEventDatetimeFromXml(xmlEvent);
                                }
                                // Eight hex characters are four bytes decoded as ASCII, e.g. hex
                                // 41 42 31 32 gives "AB12".
                                string logCode = Encoding.ASCII.GetString(FromHex(dataInHex.Substring(12, 8)));
                                events.Add(new SIOEvent() { Code = logCode, Timestamp = (DateTime)timestamp });
                            }
                        }
                        catch (EventLogException ex)
                        {
                            // A failure on one record is logged and reading continues with the
                            // next record.
                            Logger.getInstance().error("Error formating Event Log description:", ex.Message);
                        }
                        eventLog = eventReader.ReadEvent();
                    }
                }
                catch (EventLogNotFoundException ex)
                {
                    // Raised if the log cannot be opened even though HasSuperIOEventLog found it;
                    // the events already collected are still returned.
                    Logger.getInstance().error("Error while trying to read Super IO event logs. Reason:", ex);
                }
            }

            return events;
        }

        public void ForceNewEventsRetrieval()
        {
            // Runs the monitor with -sync from the application folder and blocks until it exits;
            // nothing happens when the program file is absent.
            string monitorPath = System.IO.Path.Combine(Util.LORRILIAAppPath, "ThinkStationSIOMonitor.exe");
            if (File.Exists(monitorPath))
            {
                Util.RunApplicationAndWaitForExit(monitorPath, " -sync", true);
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the text is not a valid time.
        /// </summary>
        private static DateTime? StringToDateTime(string dateTimeStr)
        {
            DateTime? dateTime = null;
            try
            {
                int year = Convert.ToInt16(dateTimeStr.Substring(0, 2));
                int month = Convert.ToInt16(dateTimeStr.Substring(2, 2));
                int day = Convert.ToInt16(dateTimeStr.Substring(4, 2));
                int hour = Convert.ToInt16(dateTimeStr.Substring(6, 2));
                int minute = Convert.ToInt16(dateTimeStr.Substring(8, 2));
                int second = Convert.ToInt16(dateTimeStr.Substring(10, 2));
                // The two-digit year yy becomes 2000 + yy. Out-of-range fields such as month 13
                // raise ArgumentOutOfRangeException, a subclass of ArgumentException, which the
                // first catch handles.
                dateTime = new DateTime(2000 + year, month, day, hour, minute, second);
            }
            catch (ArgumentException ex)
            {
                Logger.getInstance().error(ex);
            }
            catch (FormatException ex)
            {
                Logger.getInstance().error(ex);
            }
            catch (OverflowException ex)
            {
                Logger.getInstance().error(ex);
            }
            return dateTime;
        }

        /// <summary>
        /// Decodes two hex digits per byte, e.g. "4142" gives {0x41, 0x42}. An invalid digit makes
        /// Convert.ToByte throw FormatException, which this method does not catch.
        /// </summary>
        private static byte[] FromHex(string hex)
        {
            // Integer division drops a trailing odd character.
            byte[] arr = new byte[hex.Length / 2];
            for (int i = 0; i < arr.Length; ++i)
            {
                arr[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return arr;
        }

        /// <summary>
        /// Returns the text of Event/EventData/Binary, or an empty string when the XML does not
        /// parse or the element is missing. The length check in the caller then rejects the record.
        /// </summary>
        private string ReadDataFromXml(string xml)
        {
            string data = "";
            try
            {
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(xml);

                // When Event or EventData is absent, an indexer returns null and the next access
                // throws; the general catch below logs that case.
                var dataElement = xmlDocument["Event"]["EventData"]["Binary"];
                if (dataElement != null)
                {
                    data = dataElement.InnerText;
                }
                else
                {
                    Logger.getInstance().error("Unable to find properties Event/EventData/Binary in xml - " + xml);
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().error("Unable to parse event xml data. " + xml + "\n" + ex.Message);
            }
            return data;
        }

        /// <summary>
        /// Returns the SystemTime attribute of Event/System/TimeCreated as a DateTime, or null
        /// after logging any failure.
        /// </summary>
        private DateTime? ReadEventDatetimeFromXml(string xml)
        {
            DateTime? eventDatetime = null;
            try
            {
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(xml);

                if (xmlDocument["Event"]["System"]["TimeCreated"].HasAttribute("SystemTime"))
                {
                    string eventDatetimeStr = xmlDocument["Event"]["System"]["TimeCreated"].GetAttribute("SystemTime");
                    if (eventDatetimeStr != null && eventDatetimeStr.Length >= 0)
                    {
                        // RoundtripKind keeps the offset information, so a value ending in Z
                        // parses as a UTC DateTime.
                        eventDatetime = DateTime.Parse(eventDatetimeStr, null,
                            System.Globalization.DateTimeStyles.RoundtripKind);
                    }
                }
            }
            catch (ArgumentException ex)
            {
                Logger.getInstance().error("Event has an invalid date format " +
                    "in Event/System/TimeCreated[SystemTime]. Xml read: " + xml + "\n" + ex.Message);
            }
            catch (FormatException ex)
            {
                Logger.getInstance().error("Event has an invalid date format " +
                    "in Event/System/TimeCreated[SystemTime]. Xml read: " + xml + "\n" + ex.Message);
            }
            catch (NullReferenceException ex)
            {
                Logger.getInstance().error("Unable to find event date in " +
                    "Event/System/TimeCreated[SystemTime]. Xml read: " + xml + "\n" + ex.Message);
            }
            catch (Exception ex)
            {
                Logger.getInstance().error("Unable to read event date. Xml read: " + xml + "\n" + ex.Message);
            }
            return eventDatetime;
        }

        /// <summary>
        /// EventLog.Exists looks the log up by name in the local machine's event logs.
        /// </summary>
        public bool HasSuperIOEventLog()
        {
            return EventLog.Exists(SIO_EVENT_LOG_NAME);
        }
    }
}
