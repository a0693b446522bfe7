/*
 * Loads a table of SIO code descriptions from an XML file beside the application, reads entries
 * from a named Windows event log, and resolves codes against that table. IndexSIOCodes builds the
 * dictionary that FindSIOCodeInfo searches, with DoCodesMatch deciding wildcard matches.
 * ReadSuperIOEvents turns each event's binary payload into an SIOEvent holding a code and a
 * timestamp. When the payload's date cannot be parsed, the timestamp comes from the record's
 * creation time instead. ForceNewEventsRetrieval runs an external monitor executable with a sync
 * argument and blocks until it exits.
 */
using LORRILIA.Core;
using LORRILIA.Modules.Diagnostic.DataInterface;
using LORRILIA.Modules.Diagnostic.Entity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
namespace LORRILIA.Modules.Diagnostic.Data
{
    internal class SystemMonitorData : ISystemMonitorData
	{     
        public const string SUPER_IO_CODES_FILENAME = "SuperIOCodes.xml";

		/// <summary>
		/// HasSuperIOEventLog checks for this log name before ReadSuperIOEvents queries it.
		/// </summary>
		private const string SIO_EVENT_LOG_NAME = "Evritra-ThinkStation SIO";

		/// <summary>
		/// Each item must have a code attribute and the child elements tag/description, type and
		/// category, the last two holding integers that are cast to the enums. If the file can't be
		/// loaded, the result is empty. An item missing any part is logged and skipped, and a
		/// repeated code overwrites the earlier entry.
		/// </summary>
		public Dictionary<String, SIOCodeInfo> IndexSIOCodes()
        {
            Dictionary<String, SIOCodeInfo> retSet = new Dictionary<String, SIOCodeInfo>();
            XmlDocument doc = new XmlDocument();
            String xmlfile = String.Empty;
            XmlNodeList codesSet = null;
            SIOCodeInfo codeInfo = null;

            try
            {
                // loads the xml containing the codes info
                xmlfile = Path.Combine(Util.LORRILIAAppPath, SUPER_IO_CODES_FILENAME);
                doc.Load(xmlfile);
                // The relative path from the document node matches item children of a root element
                // named codes.
                codesSet = doc.SelectNodes("codes/item");
            }
            catch (Exception ex)
            {
                Logger.getInstance().error("Error while reading the", SUPER_IO_CODES_FILENAME, ex);
                codesSet = null;
            }

            if (codesSet != null)
            {
                foreach (XmlNode code in codesSet)
                {
                    try
                    {
                        codeInfo = new SIOCodeInfo();
                        codeInfo.Code = code.Attributes["code"].Value;
                        codeInfo.Description = code["tag"]["description"].InnerText;
                        // Text "2" becomes (SIOTypeEnum)2. Non-numeric text throws a
                        // FormatException, which is logged below, and that item is skipped.
                        codeInfo.Type = (SIOTypeEnum)Convert.ToInt32(code["type"].InnerText);
                        codeInfo.Category = (SIOCategoryEnum)Convert.ToInt32(code["category"].InnerText);
                        retSet[codeInfo.Code] = codeInfo;
                    }
                    catch (Exception ex)
                    {
                        Logger.getInstance().error(ex);
                    }
                }
            }

            return retSet;
        }       

        /// <summary>
        /// Searches in codes for a code equal or a pattern that match the one given.        
        /// </summary>
        /// <param name="code"></param>
        /// <param name="codes"></param>
        /// <returns>SIOCodeInfo of the matching code, or an invalid SIOCodeInfo if none matches</returns>
        public SIOCodeInfo FindSIOCodeInfo(String code, Dictionary<String, SIOCodeInfo> codes)
        {
            SIOCodeInfo info = null;
            IEnumerable<KeyValuePair<String, SIOCodeInfo>> codesSet = null;

            try
            {
                codesSet = codes;
                // Codes shorter than two characters are tested against every key. Longer codes are
                // only tested against keys that start with the same first two characters, compared
                // as given.
                if (code.Length >= 2)
                    codesSet = from c in codes
                               where c.Key.StartsWith(code.Substring(0, 2))
                               select c;

                // The loop does not stop at a hit, so when several patterns match, the last one
                // enumerated supplies the result.
                foreach (KeyValuePair<String, SIOCodeInfo> xmlInfo in codesSet)
                {
                    if (DoCodesMatch(code, xmlInfo.Key))
                    {
                        // The result comes from Clone() of the table entry. Its Code is then
                        // replaced by the queried code, and the matched pattern is kept in
                        // CodeWithWildcards.
                        info = xmlInfo.Value.Clone();
                        info.CodeWithWildcards = xmlInfo.Key;
                        info.Code = code;
                    }                        
                }

                // Set the default values if no code match the given one.
                if (info == null)
                {
                    // An unknown code still yields an object, with ReturnCode INVALID and type and
                    // category NONE, rather than null.
                    info = new SIOCodeInfo();
                    info.Code = code;
                    info.Description = "sio_invalid";
                    info.Type = SIOTypeEnum.NONE;
                    info.Category = SIOCategoryEnum.NONE;
                    info.ReturnCode = SIOCodeInfo.SIOCodeInfoReturnCode.INVALID;
                }
            }
            catch (Exception ex)
            {
                // A null code fails at code.Length and ends here, so null is returned.
                Logger.getInstance().error(ex);
            }
            return info;
        }


        /// <summary>
         /// Compares the codes char by char and assures they match. The wildcard '_' is always a match
         /// </summary>
         /// <param name="code"></param>
         /// <param name="pattern"></param>
         /// <returns>True is both match, false otherwise</returns>
        public static Boolean DoCodesMatch(String code, String pattern)
         {
             // Both strings must be non-null and equal in length. Only '_' in the pattern acts as
             // a wildcard, and letters compare case-insensitively: "ab12" matches "A_12" but not
             // "A_1" or "A_13".
             Boolean match = false;

             if (code != null && pattern != null &&
                 code.Length == pattern.Length)
             {
                 match = true;

                 // The loop stops at the first position that fails to match.
                 for (int i = 0; i < pattern.Length && match != false; i++)
                 {
                     // Lower case comparison to ensure safety
                     char source = char.ToLowerInvariant(code[i]);
                     char target = char.ToLowerInvariant(pattern[i]);

                     if (target != '_' && target != source)
                         match = false;
                 }
             }
             return match;
         }

        /// <summary>
		/// Read event logs related to SIO codes
		/// </summary>
		/// <returns>The SIO events read from the event log</returns>
		public List<SIOEvent> ReadSuperIOEvents()
		{
			List<SIOEvent> retSet = new List<SIOEvent>();

			if (HasSuperIOEventLog())
			{
				// The query addresses the log by name, and records are then read one at a time
				// until ReadEvent returns null.
				EventLogQuery query = new EventLogQuery(SIO_EVENT_LOG_NAME, PathType.LogName);

				try
				{
					EventLogReader eventlogReader = new EventLogReader(query);
					EventRecord eventInstance = eventlogReader.ReadEvent();

					while (eventInstance != null)
					{
						try
						{
							String eventLogData = eventInstance.ToXml();
							String eventLogDataStr = ReadDataFromXml(eventLogData);

							// Payloads that are not exactly 32 characters long are skipped. The
							// first 12 characters are two-digit decimal fields: year (offset from
							// 2000), month, day, hour, minute and second. Characters 12 to 19 are
							// eight hex digits that carry the code.
							if (eventLogDataStr != null && eventLogDataStr.Length == 32)
							{
								DateTime? dateTime = StringToDateTime(eventLogDataStr.Substring(0, 12));

								if (!dateTime.HasValue)
									dateTime = ReadEventDatetimeFromXml(eventLogData);

								// Eight hex digits give four bytes, which are read as ASCII. For
								// example, "41423031" becomes bytes 0x41, 0x42, 0x30, 0x31 and
								// then "AB01".
								String code = Encoding.ASCII.GetString(FromHex(eventLogDataStr.Substring(12, 8)));

								retSet.Add(new SIOEvent
								{
									Code = code,
									Timestamp = dateTime.Value
								});
							}
						}
						catch (EventLogException ex)
						{
							// A formatting failure on one record is logged, and the loop goes on
							// to the next record.
							Logger.getInstance().error("Error formating Event Log description:", ex.Message);
						}

						eventInstance = eventlogReader.ReadEvent();
					}
				}
				catch (EventLogNotFoundException ex)
				{
					// Only a missing log is caught at this level, so the events collected before
					// it are still returned.
					Logger.getInstance().error("Error while trying to read Super IO event logs. Reason:", ex);
				}
			}

			return retSet;
		}

        public void ForceNewEventsRetrieval()
        {
            // The monitor is expected next to the application, and the method does nothing if it
            // is absent.
            String monitorPath = Path.Combine(Util.LORRILIAAppPath, "ThinkStationSIOMonitor.exe");
            if (!File.Exists(monitorPath))
                return;
                
            Util.RunApplicationAndWaitForExit(monitorPath, " -sync", true);
        }
        
        private static DateTime? StringToDateTime(string dateTimeStr)
		{
			DateTime? retDate = null;

			try
			{
				// Each two-character field is parsed as decimal. Non-digits raise a
				// FormatException, and impossible values such as month 13 raise an
				// ArgumentOutOfRangeException. Both are logged and null is returned.
				int year = Convert.ToInt16(dateTimeStr.Substring(0, 2));
				int month = Convert.ToInt16(dateTimeStr.Substring(2, 2));
				int day = Convert.ToInt16(dateTimeStr.Substring(4, 2));
				int hour = Convert.ToInt16(dateTimeStr.Substring(6, 2));
				int minute = Convert.ToInt16(dateTimeStr.Substring(8, 2));
				int second = Convert.ToInt16(dateTimeStr.Substring(10, 2));
				retDate = new DateTime(2000 + year, month, day, hour, minute, second);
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

			return retDate;
		}

		private static byte[] FromHex(string hex)
		{
			// Two hex characters make one byte, and a trailing odd character is dropped by the
			// integer division.
			byte[] raw = new byte[hex.Length / 2];
			for (int i = 0; i < raw.Length; i++)
			{
				raw[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			}
			return raw;
		}

		private string ReadDataFromXml(string xml)
		{
			// An empty string is returned when the Binary element is missing or the XML can't be
			// parsed, so the caller's 32-character check rejects it.
			string retValue = "";

			try
			{
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(xml);
				XmlElement elementData = doc["Event"]["EventData"]["Binary"] as XmlElement;

				if (elementData != null)
				{
					retValue = elementData.InnerText;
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

			return retValue;
		}
		
        /// <summary>
		/// Reads the event creation time from the event xml.
		/// "<TimeCreated SystemTime="2016-03-24T16:33:04.593Z" />"
		/// </summary>
		/// <param name="xml"></param>
		/// <returns></returns>
		private DateTime? ReadEventDatetimeFromXml(string xml)
		{
			DateTime? retDate = null;

			try
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(xml);

                // A missing Event, System or TimeCreated element makes the indexer return null.
                // That surfaces below as a NullReferenceException, which is logged.
                if (xmlDoc["Event"]["System"]["TimeCreated"].HasAttribute("SystemTime"))
                {
                    var systemTime = xmlDoc["Event"]["System"]["TimeCreated"].GetAttribute("SystemTime");
                    if (systemTime != null && systemTime.Length >= 0)
                    {
                        // RoundtripKind keeps a trailing Z as a DateTime of kind Utc, without
                        // converting it to local time.
                        retDate = DateTime.Parse(systemTime, null, System.Globalization.DateTimeStyles.RoundtripKind);
                    }
                }
            }
            catch (ArgumentException ex)
            {
                Logger.getInstance().error("Event has an invalid date format in Event/System/TimeCreated[SystemTime]. Xml read: " + xml + "\n" + ex.Message);
            }
            catch (FormatException ex)
            {
                Logger.getInstance().error("Event has an invalid date format in Event/System/TimeCreated[SystemTime]. Xml read: " + xml + "\n" + ex.Message);
            }
            catch (NullReferenceException ex)
            {
                Logger.getInstance().error("Unable to find event date in Event/System/TimeCreated[SystemTime]. Xml read: " + xml + "\n" + ex.Message);
            }
            catch (Exception ex)
            {
                Logger.getInstance().error("Unable to read event date. Xml read: " + xml + "\n" + ex.Message);
            }

			return retDate;
		}

		public bool HasSuperIOEventLog()
		{
			// EventLog.Exists looks up the log name on the local machine.
			return EventLog.Exists(SIO_EVENT_LOG_NAME);
		}
	}
}
