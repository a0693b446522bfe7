/*
 * Turns entries from a Super I/O event log into code and timestamp pairs, and matches those codes
 * against a catalogue loaded from SuperIOCodes.xml in the application folder. IndexSIOCodes builds
 * a dictionary keyed by code. FindSIOCodeInfo looks a code up in that dictionary, where keys may
 * contain '_' wildcards, and returns either a copy describing the match or an INVALID entry.
 * ReadSuperIOEvents walks the named event log and decodes each record's binary payload.
 * ForceNewEventsRetrieval runs the monitor executable with -sync and waits for it, so calling it
 * first lets ReadSuperIOEvents see fresh records.
 */
using LORRILIA.Modules.Checkup.DataInterface;
using LORRILIA.Core;
using LORRILIA.Modules.Checkup.Entity;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Globalization;
using System.Xml;
using System.Diagnostics.Eventing.Reader;

namespace LORRILIA.Modules.Checkup.Data
{
    class SystemMonitorData : ISystemMonitorData
    {
        #region Fields
        public const string SUPER_IO_CODES_FILENAME = "SuperIOCodes.xml";
        /// <summary>
        /// Log name shared by the HasSuperIOEventLog check and the read query.
        /// </summary>
        private const string SIO_EVENT_LOG_NAME = "Evritra-ThinkStation SIO";
        #endregion

        #region Methods
        /// <summary>
        /// Each codes/item element supplies a code attribute, a tag/description text, and integer
        /// type and category values that are cast to the enums. If the file cannot be loaded, the
        /// result is an empty dictionary. An item that lacks any of these parts is logged and
        /// skipped.
        /// </summary>
        public Dictionary<string, SIOCodeInfo> IndexSIOCodes()
        {
            Dictionary<string, SIOCodeInfo> codes = new Dictionary<string, SIOCodeInfo>();

            XmlDocument lSIOCodes = new XmlDocument();
            lSIOCodes.XmlResolver = null;
            String path = "";
            XmlNodeList treeList = null;
            SIOCodeInfo codeInfo = null;

            try
            {
                path = Path.Combine(Util.LORRILIAAppPath, SUPER_IO_CODES_FILENAME);
                lSIOCodes.Load(path);
                treeList = lSIOCodes.SelectNodes("codes/item");
            }
            catch (Exception ex)
            {
                Logger.getInstance().error("Error while reading the", SUPER_IO_CODES_FILENAME, ex);
                treeList = null;
            }

            if (treeList != null)
                foreach (XmlNode node in treeList)
                {
                    try
                    {
                        codeInfo = new SIOCodeInfo() {
                            Code = node.Attributes["code"].Value,
                            Description = node["tag"]["description"].InnerText,
                            Type = (SIOTypeEnum)Convert.ToInt32(node["type"].InnerText),
                            Category = (SIOCategoryEnum)Convert.ToInt32(node["category"].InnerText)
                        };

                        // The indexer is used instead of Add, so a duplicate code replaces the
                        // earlier entry rather than throwing.
                        codes[codeInfo.Code] = codeInfo;
                    }
                    catch (Exception e)
                    {
                        Logger.getInstance().error(e);
                    }
                }

            return codes;
        }

        // Known codes can contain wildcards '_'
        public SIOCodeInfo FindSIOCodeInfo(string code, Dictionary<string, SIOCodeInfo> codes)
        {
            // Returns null only when an exception occurs, for example when code is null and
            // code.Length throws.
            SIOCodeInfo codeOcurrence = null;
            
            try
            {

                IEnumerable<KeyValuePair<string, SIOCodeInfo>> possibleCodes = codes;
                // The filter keeps only keys that begin with exactly the same first two
                // characters. Wildcards and case-insensitive comparison therefore come into play
                // only from the third character onward.
                if (code.Length >= 2)
                    possibleCodes = codes.Where(c => c.Key.StartsWith(code.Substring(0, 2)));
                
                // Every candidate is tested, and the last match overwrites any earlier one. For
                // example, with keys A1B2 and A1__, the code A1B2 matches both, and dictionary
                // order decides which one is returned.
                foreach (KeyValuePair<string, SIOCodeInfo> codePair in possibleCodes)
                {
                    if (DoCodesMatch(code, codePair.Key))
                    {
                        // Copying keeps the shared catalogue entry unchanged when Code is replaced
                        // below.
                        codeOcurrence = codePair.Value.Clone();    // Return a clone
                        codeOcurrence.CodeWithWildcards = codePair.Key;
                        // Code now holds the actual event code, while CodeWithWildcards keeps the
                        // catalogue pattern that matched it.
                        codeOcurrence.Code = code;
                    }
                }

                if (codeOcurrence == null)
                {
                    // An unknown code still yields an object: its description key is sio_invalid
                    // and its return code is INVALID.
                    codeOcurrence = new SIOCodeInfo() { Code = code, Description = "sio_invalid", Type = SIOTypeEnum.NONE, Category = SIOCategoryEnum.NONE, ReturnCode = SIOCodeInfo.SIOCodeInfoReturnCode.INVALID };
                }
            }
            catch (Exception ex)
            {
                Logger.getInstance().error(ex);
            }

            return codeOcurrence;

        }

        /// <summary>
        /// Returns true only when both strings are non-null and the same length. Each position is
        /// compared lower-cased, and '_' in the pattern accepts any character. For example, a1x9
        /// against A1_9 gives true, and A1X against A1_9 gives false on length. A '_' in code is
        /// not treated as a wildcard.
        /// </summary>
        public static bool DoCodesMatch(string code, string pattern)
        {
            bool match = false;
            if (code != null && pattern != null && code.Length == pattern.Length)
            {
                match = true;
                // The loop stops at the first position that does not match.
                for (int i = 0; i < pattern.Length && match != false; i++)
                {
                    char codeChar = Char.ToLowerInvariant(code[i]);
                    char patterChar = Char.ToLowerInvariant(pattern[i]);

                    if (patterChar != '_' && patterChar != codeChar)
                    {
                        match = false;
                    }
                }
            }
            return match;
        }

        public List<SIOEvent> ReadSuperIOEvents()
        {
            List<SIOEvent> events = new List<SIOEvent>();

            // If the log does not exist, an empty list is returned without querying.
            if (HasSuperIOEventLog())
            {
                // Create the query to read the event log
                var query = new EventLogQuery(SIO_EVENT_LOG_NAME, PathType.LogName);

                try
                {
                    var logReader = new EventLogReader(query);
                    // ReadEvent returns null once the log is exhausted, which ends the loop.
                    EventRecord lRecord = logReader.ReadEvent();
                    while (lRecord != null)
                    {
                        try
                        {
                            String xmlEvent = lRecord.ToXml();
                            string wSIOEvRaw = ReadDataFromXml(xmlEvent);

                            // Only payloads of exactly 32 hex characters are used. The first 12
                            // are six two-digit date and time fields, the next 8 are four hex
                            // bytes that become the ASCII code, and the last 12 are ignored. For
                            // example, the bytes 41314232 give the code A1B2.
                            if (wSIOEvRaw != null && wSIOEvRaw.Length == 32)
                            {
                                DateTime? timestamp = StringToDateTime(wSIOEvRaw.Substring(0, 12));
                                if (timestamp == null)
                                {
                                    // When the payload's date fields do not parse, the record's
                                    // own creation time is used instead.
                                    timestamp = ReadEventDatetimeFromXml(xmlEvent);
                                }

                                String code = System.Text.Encoding.ASCII.GetString(FromHex(wSIOEvRaw.Substring(12, 8)));

                                events.Add(new SIOEvent() { Code = code, Timestamp = (DateTime)timestamp });
                            }
                        }
                        catch (EventLogException e)
                        {
                            // Only EventLogException is caught per record, so after logging, the
                            // loop moves on to the next record.
                            Logger.getInstance().error("Error formating Event Log description:", e.Message);
                        }
                        lRecord = logReader.ReadEvent();
                    }
                }
                catch (EventLogNotFoundException e)
                {
                    // If the log disappears after the existence check, the error is logged and the
                    // events read so far are returned.
                    Logger.getInstance().error("Error while trying to read Super IO event logs. Reason:", e);
                }
            }
            return events;
        }

        public void ForceNewEventsRetrieval()
        {
            string ssioExePath = Path.Combine(Util.LORRILIAAppPath, "ThinkStationSIOMonitor.exe");
            // If the executable is absent, nothing runs and no error is raised.
            if (File.Exists(ssioExePath))
            {
                Util.RunApplicationAndWaitForExit(ssioExePath, " -sync", true);
            }
        }

        /// <summary>
        /// Parses six two-digit decimal fields in the order year, month, day, hour, minute, second,
        /// and adds 2000 to the year, so NN becomes 20NN. A short string makes Substring throw
        /// ArgumentOutOfRangeException, which is caught as an ArgumentException. That case,
        /// non-digits and out-of-range components all log the error and return null.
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
        /// Turns every two hex digits into one byte, so 4142 becomes 0x41 0x42. An odd length drops
        /// the last digit because Length / 2 truncates, and a non-hex pair makes Convert throw
        /// FormatException.
        /// </summary>
        private static byte[] FromHex(string hex)
        {
            var raw = new byte[hex.Length / 2];
            for (int i = 0; i < raw.Length; i++)
            {
                raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return raw;
        }

        /// <summary>
        /// Returns the text of Event/EventData/Binary. When that element is absent or the XML does
        /// not parse, it returns an empty string, which then fails the 32-character check in the
        /// caller.
        /// </summary>
        private string ReadDataFromXml(String xml)
        {
            string wRTC = "";
            
            try
            {
                XmlDocument wXml = new XmlDocument();
                wXml.XmlResolver = null;
                wXml.LoadXml(xml);
                XmlElement data = wXml["Event"]["EventData"]["Binary"];
                if (data != null)
                {
                    wRTC = data.InnerText;
                }
                else
                {
                    Logger.getInstance().error("Unable to find properties Event/EventData/Binary in xml - " + xml);
                }
            }
            catch (Exception eEx)
            {
                Logger.getInstance().error("Unable to parse event xml data. " + xml + "\n" + eEx.Message);
            }

            return wRTC;
        }

        /// <summary>
        /// Reads the SystemTime attribute of Event/System/TimeCreated. RoundtripKind keeps the time
        /// kind given in the ISO string. A missing System or TimeCreated element surfaces as
        /// NullReferenceException. Every failure is logged and gives null.
        /// </summary>
        private DateTime? ReadEventDatetimeFromXml(String xml)
        {
            DateTime? eventDate = null;

            try
            {
                XmlDocument wXml = new XmlDocument();
                wXml.XmlResolver = null;
                wXml.LoadXml(xml);
                if (wXml["Event"]["System"]["TimeCreated"].HasAttribute("SystemTime"))
                {
                    string v = wXml["Event"]["System"]["TimeCreated"].GetAttribute("SystemTime");
                    if (v != null && v.Length >= 0)
                    {
                        eventDate = DateTime.Parse(v, null, DateTimeStyles.RoundtripKind);
                    }
                }
            }
            catch (ArgumentException pEx)
            {
                Logger.getInstance().error("Event has an invalid date format in Event/System/TimeCreated[SystemTime]. Xml read: " + xml + "\n" + pEx.Message);
            }
            catch (FormatException pEx)
            {
                Logger.getInstance().error("Event has an invalid date format in Event/System/TimeCreated[SystemTime]. Xml read: " + xml + "\n" + pEx.Message);
            }
            catch (NullReferenceException pEx)
            {
                Logger.getInstance().error("Unable to find event date in Event/System/TimeCreated[SystemTime]. Xml read: " + xml + "\n" + pEx.Message);
            }
            catch (Exception eEx)
            {
                Logger.getInstance().error("Unable to read event date. Xml read: " + xml + "\n" + eEx.Message);
            }

            return eventDate;
        }

        public bool HasSuperIOEventLog()
        {
            return EventLog.Exists(SIO_EVENT_LOG_NAME);
        }

        #endregion
    }
}
