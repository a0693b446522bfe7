/*
 * Collects backup status as display strings for Windows Backup and for the RnR and OneKey recovery
 * tools, reading Task Scheduler, the registry, a fixed log file, an INI file and the File History
 * XML configuration. GetWindowsBackupInfo combines the backup task's enabled flag and run times
 * with the last success read from the registry by GetLastSuccessfulBackupDate. GetRnRInformation
 * first decides whether RnR is installed and falls back to OneKey when it is not. It then reads
 * the cancel count and backup location from the registry and, only when the log exists, the
 * status, next run and last backup. On most paths missing data ends up as empty strings, and the
 * private setters fill or blank the one result object in place.
 */
using LORRILIA.Core;
using LORRILIA.Core.Configuration;
using LORRILIA.Core.Helper;
using LORRILIA.Core.Scheduler;
using LORRILIA.Core.Security;
using LORRILIA.Modules.SystemInformation.Entity;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace LORRILIA.Modules.SystemInformation.Business
{
    /// <summary>
    /// Business layer class for System Information Backup Device
    /// </summary>
    class BackupData : Data.Data, IBackupData
    {
        /// <summary>
        /// Task Scheduler folder that, together with TaskBackup, identifies the Windows Backup task
        /// queried twice by GetWindowsBackupInfo.
        /// </summary>
        public const string FolderWindowsBackup = @"\Microsoft\Windows\WindowsBackup";
        /// <summary>
        /// Task Scheduler folder that, together with TaskBackupRnr, identifies the task whose next
        /// run time becomes rnrNextBackup.
        /// </summary>
        public const string FolderRnr = @"\TVT";
        public const string TaskBackup = "AutomaticBackup";
        public const string TaskBackupRnr = "LaunchRnR";
        /// <summary>
        /// Log read line by line by ReadLogFileAndSetStrings; GetRnRInformation only derives
        /// status, schedule and last backup when this file exists.
        /// </summary>
        public const string FileLog = @"C:\swshare\rr.log";
        /// <summary>
        /// Native OneKey key; the path lookups fall back to the Wow6432Node variant
        /// KeyWindowsRegistryOneKey2 when this key has no InstallPath.
        /// </summary>
        public const string KeyWindowsRegistryOneKey = @"SOFTWARE\Evritra\OneKey App\OneKey Recovery";
        public const string KeyWindowsRegistryOneKey2 = @"SOFTWARE\Wow6432Node\Evritra\OneKey App\OneKey Recovery";
        /// <summary>
        /// Ends in a backslash so that appending "Status" in GetLastSuccessfulBackupDate forms a
        /// full subkey path.
        /// </summary>
        public const string KEYWINDOWSREGISTRY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsBackup\";

        /// <summary>
        /// Get all information about Windows Backup
        /// </summary>
        /// <param name="FileHistoryEnabled">if file history is enabled - mandatory to use Win8+</param>
        /// <param name="isWin8">platform (Yes - win8 onwards)</param>
        /// <returns>Windows Backup Information List</returns>
        public WindowsBackupInfo GetWindowsBackupInfo(bool FileHistoryEnabled, bool isWin8)
        {
            // These defaults are what the caller gets when nothing better is found: empty last and
            // next backup and a lowercase "false" status.
            WindowsBackupInfo result = new WindowsBackupInfo();
            result.winLastBackup = string.Empty;
            result.winNextBackup = string.Empty;
            result.winStatus = false.ToString().ToLower();

            CultureInfo ci = new CultureInfo("en-US");

            // The returned dictionary is read by position: the first entry as the enabled flag,
            // the second as the next run time and the third as the last run time; ElementAt(0)
            // throws if the dictionary is empty.
            Dictionary<string, string> dicTask = Task.GetTaskInformation(FolderWindowsBackup, TaskBackup);
            if (!StringHelper.Equals(dicTask.ElementAt(0).Value.ToString(), "true"))
            {
                result.winStatus = false.ToString().ToLower();
            }
            else
            {
                result.winStatus = true.ToString().ToLower();
            }

            // An empty string here, returned when the registry value is missing or unreadable,
            // leaves winLastBackup empty even if the task itself has a last run time.
            string lastSuccessDate = GetLastSuccessfulBackupDate();
            if (!string.IsNullOrEmpty(lastSuccessDate))
            {
                // get backup date from task scheduler
                KeyValuePair<string, string> keyValuePair = dicTask.ElementAtOrDefault(2);
                // A missing third entry gives a default pair with a null Value, mapped to
                // DateTime.MinValue so it never beats lastSuccess. Both parses need exactly
                // MM/dd/yyyy HH:mm:ss, so they rely on the task data and Util.GetFormattedDate
                // producing that pattern; anything else throws FormatException.
                DateTime date2 = keyValuePair.Value == null ? DateTime.MinValue : DateTime.ParseExact(keyValuePair.Value, "MM/dd/yyyy HH:mm:ss", ci);
                DateTime lastSuccess = DateTime.ParseExact(lastSuccessDate, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal);

                // The task's own last attempt is shown only when it is newer than the last success
                // and either File History is on or the platform is older than Win8; e.g. on Win8
                // with File History off, a newer attempt is ignored and the last success is shown.
                if ((date2 > lastSuccess) && (FileHistoryEnabled || !isWin8)) //get the last backup attempt
                {
                    result.winLastBackup = Util.GetFormattedDate(date2);
                }
                else
                {
                    result.winLastBackup = Util.GetFormattedDate(lastSuccess); //get the last successfull backup
                }
            }

            // The next run time is only reported when the task was found enabled, and its dashes
            // become slashes to match the other dates.
            dicTask = Task.GetTaskInformation(FolderWindowsBackup, TaskBackup);
            if (StringHelper.Equals(result.winStatus, true.ToString().ToLower()))
            {
                result.winNextBackup = dicTask.ElementAt(1).Value.Replace("-", "/");
            }

            return result;
        }

        /// <summary>
        /// Get all information about Evritra Rescue And Recovery
        /// </summary>
        /// <returns>Evritra Rescue And Recovery Information List</returns>
        public EvritraBackupInfo GetRnRInformation()
        {
            // Works in stages: pick the registry view, validate InstallPath, fall back to OneKey
            // when RnR is absent, read cancel count and location, then, only if FileLog exists,
            // derive status, schedule and last backup. Each registry lookup tries the Wow6432Node
            // path first and drops to the native path when that key is missing.
            Dictionary<string, string> dicTask;
            int cancelCount = 0;
            CultureInfo ci = new CultureInfo("en-US");
            EvritraBackupInfo backupInfo = new EvritraBackupInfo();

            string strRnrApp = "";
            // This probe opens and disposes the key only to choose between the two paths; the
            // chosen path is opened again below.
            string strKey = @"SOFTWARE\Wow6432Node\Evritra\Rescue and Recovery\";
            using (RegistryKey keyOutTest2 = RegistryClass.GetRegistry(strKey))
            {
                if (keyOutTest2 == null)
                {
                    strKey = @"Software\Evritra\Rescue and Recovery\";
                }
            }

            bool isValidRNR;
            string rrInstallPath = string.Empty;
            using (RegistryKey keyRRMatch = RegistryClass.GetRegistry(strKey))
            {
                // RnR counts as installed only when the key exists and carries an InstallPath
                // value; that folder is checked on disk further down.
                if (keyRRMatch != null && keyRRMatch.GetValue("InstallPath") != null)
                {
                    isValidRNR = true;
                    rrInstallPath = keyRRMatch.GetValue("InstallPath").ToString();
                }
                else
                {
                    isValidRNR = false;
                }
            }

            if (!isValidRNR)
            {
                string onekeyPath = "";

                // OneKey is only looked up when biosMonitor.IsIdeaFamily() returns true; otherwise
                // onekeyPath stays empty and the result is blanked.
                FPSMBiosMonitorBusiness biosMonitor =
                    new FPSMBiosMonitorBusiness(new LORRILIA.Modules.SystemInformation.Data.DataFactory());

                if (biosMonitor.IsIdeaFamily())
                {
                    onekeyPath = GetPathOneKey(KeyWindowsRegistryOneKey);
                }

                backupInfo.oneKeyPath = onekeyPath;

                // An empty path means neither RnR nor OneKey was found, so every RnR field is
                // cleared; otherwise OneKey's last backup time is taken from its status file.
                if (backupInfo.oneKeyPath.Length == 0)
                {
                    SetEmptyEvritraBackupInfo(backupInfo);
                }
                else
                {
                    SetEvritraBackupInfoFromRegistry(ci, backupInfo);
                }

                return backupInfo;
            }

            //check for RnR9 installed apps.
            backupInfo.rnrInstalled = "true";
            // oneKeyPath is filled even when RnR is present, so both tools can appear in the same
            // result.
            backupInfo.oneKeyPath = GetPathOneKey(KeyWindowsRegistryOneKey);

            //get value of canceled backups
            strKey = @"SOFTWARE\Wow6432Node\Evritra\Rescue and Recovery\Settings\Usage\";
            using (RegistryKey key32 = RegistryClass.GetRegistry(strKey))
            {
                if (key32 == null)
                {
                    strKey = @"Software\Evritra\Rescue and Recovery\Settings\Usage\";
                }
            }

            // A missing Usage key leaves rnrCanceled empty so the log branch can fill it; an
            // existing key without BackupsCanceled reports "0".
            using (RegistryKey keyUsage = RegistryClass.GetRegistry(strKey))
            {
                if (keyUsage == null)
                {
                    backupInfo.rnrCanceled = string.Empty;
                }
                else
                {
                    backupInfo.rnrCanceled = keyUsage.GetValue("BackupsCanceled") == null ? "0" : keyUsage.GetValue("BackupsCanceled").ToString();
                }
            }

            strKey = @"SOFTWARE\Wow6432Node\Evritra\Rescue and Recovery\Settings\Backup";
            using (RegistryKey key64 = RegistryClass.GetRegistry(strKey))
            {
                if (key64 == null)
                {
                    strKey = @"Software\Evritra\Rescue and Recovery\Settings\Backup\";
                }
            }

            // The location is only resolved when the Backup settings key exists;
            // SetRnRBackupLocation reopens the same path and picks the first enabled destination.
            using (RegistryKey keyBackupLocation = RegistryClass.GetRegistry(strKey))
            {
                if (keyBackupLocation == null)
                {
                    backupInfo.rnrBackupLocation = string.Empty;
                }
                else
                {
                    //get backup location
                    SetRnRBackupLocation(backupInfo, strKey);
                }
            }

            // Filled by ReadLogFileAndSetStrings; each holds the last log line that matched its
            // marker, or stays empty if none matched.
            string ultimateTriggerUpdate = "", trigUpdate = "", bkpRunning = "", bkpCanceled = "";
            string olderBackup = ""; //when a backup is complete, an older backup is not eliminated. So, we had to compare with the old one
            int positionString = 0;
            string bckPosList = "";

            // If InstallPath names a folder that no longer exists, everything gathered so far,
            // including oneKeyPath and rnrCanceled, is discarded and a fresh all-empty result is
            // returned.
            DirectoryInfo rnrAppLocalization = new DirectoryInfo(rrInstallPath);
            if (!rnrAppLocalization.Exists)
            {
                backupInfo = new EvritraBackupInfo();
                SetEmptyEvritraBackupInfo(backupInfo);
                return backupInfo;
            }

            backupInfo.rnrApp = rrInstallPath;

            //reads RnR trigger update if file log exists
            if (File.Exists(FileLog))
            {
                // Passed by reference so that a single pass over the log fills all of them.
                ReadLogFileAndSetStrings(ref strRnrApp, ref trigUpdate, ref ultimateTriggerUpdate, ref bkpRunning, ref bkpCanceled, ref olderBackup, ref positionString, ref bckPosList);

                // in some situations when anti-virus is installed and computer has no admin permission
                // we always got rnrCanceled as "0" incorrectly, we should ignore the registry value in that case
                if (string.IsNullOrEmpty(backupInfo.rnrCanceled))
                {
                    backupInfo.rnrCanceled = (cancelCount / 2).ToString();
                }

                if (string.IsNullOrEmpty(rrInstallPath))
                {
                    int runningPos = bkpRunning.IndexOf("RescueRecovery: Running:");
                    rrInstallPath = bkpRunning.Substring(runningPos + 25, positionString - (runningPos + 25));
                }

                // Built with bool.ToString(), so the text is "True" or "False" with a capital
                // letter, unlike the lowercase "false" used elsewhere; it is True whenever the
                // text lacks "disable", including when no line matched.
                backupInfo.rnrStatus = (ultimateTriggerUpdate.IndexOf("disable") < 0).ToString();

                // The 19 characters after "time=" are parsed as an en-US date-time; without a
                // match, or with a match at index 0, the current time is kept.
                int lastTimePos = trigUpdate.IndexOf("time=");
                DateTime timeBkpUpdate = DateTime.Now;

                if (lastTimePos > 0)
                {
                    timeBkpUpdate = Convert.ToDateTime((trigUpdate.Substring(lastTimePos + 5, 19)).ToString(), ci);
                }

                // initializes the correct date and, after the triggertype, generates the correct time of its execution
                DateTime rnrDateTimeTrigger = DateTime.Now;
                {
                    // These three additions move today's date onto the trigger's time of day; e.g.
                    // now 14:30:10 with a trigger at 02:00:00 adds -12 hours, -30 minutes and -10
                    // seconds, giving 02:00:00 today.
                    rnrDateTimeTrigger = rnrDateTimeTrigger.AddHours(timeBkpUpdate.Hour - rnrDateTimeTrigger.Hour);
                    rnrDateTimeTrigger = rnrDateTimeTrigger.AddMinutes(timeBkpUpdate.Minute - rnrDateTimeTrigger.Minute);
                    rnrDateTimeTrigger = rnrDateTimeTrigger.AddSeconds(timeBkpUpdate.Second - rnrDateTimeTrigger.Second);

                    // A daily trigger steps forward one day at a time until the time is no longer
                    // in the past.
                    if (trigUpdate.IndexOf("triggertype=daily") > 0)
                    {
                        while (rnrDateTimeTrigger < DateTime.Now)
                        {
                            rnrDateTimeTrigger = rnrDateTimeTrigger.AddDays(1);
                        }
                    }

                    if (trigUpdate.IndexOf("triggertype=weekly") > 0)
                    {
                        // The single character after "day=" is taken as a DayOfWeek number (0 is
                        // Sunday), and days are added until the time is in the future and falls on
                        // that weekday.
                        string day = trigUpdate.Substring(trigUpdate.IndexOf("day=") + 4, 1);

                        while (rnrDateTimeTrigger < DateTime.Now ||
                            rnrDateTimeTrigger.DayOfWeek != (DayOfWeek)Convert.ToInt16(day.ToString()))
                        {
                            rnrDateTimeTrigger = rnrDateTimeTrigger.AddDays(1);
                        }
                    }

                    if (trigUpdate.IndexOf("triggertype=monthly") > 0)
                    {
                        // The monthly day number runs from just after "day=" to the next space, or
                        // to the end of the line when no space follows.
                        int dayPos = trigUpdate.IndexOf("day=");
                        string day;

                        if (trigUpdate.IndexOf(" ", dayPos) < 0)
                        {
                            day = trigUpdate.Substring(dayPos + 4, (trigUpdate.Length) - (dayPos + 4));
                        }
                        else
                        {
                            day = trigUpdate.Substring(dayPos + 4, (trigUpdate.IndexOf(" ", dayPos) - (dayPos + 4)));
                        }

                        while (rnrDateTimeTrigger < DateTime.Now ||
                            rnrDateTimeTrigger.Day != Convert.ToInt16(day.ToString()))
                        {
                            // if backup is not set on day 30 or with month is February
                            if (StringHelper.Equals(day, "30"))
                            {
                                DateTime temptest = DateTime.Now;
                                if (temptest.Month == 2)
                                {
                                    // In February a day-30 target is switched to 28, or 29 when
                                    // the year divides by 4; this pass does not advance, and later
                                    // passes step toward the new day.
                                    day = (28 + (DateTime.Now.Year % 4 == 0 ? 1 : 0)).ToString();
                                }
                                else
                                {
                                    rnrDateTimeTrigger = rnrDateTimeTrigger.AddDays(1);
                                }
                            }
                            else
                            {
                                rnrDateTimeTrigger = rnrDateTimeTrigger.AddDays(1);
                            }
                        }
                    }

                    //get LaunchRnR Task info
                    dicTask = Task.GetTaskInformation(FolderRnr, TaskBackupRnr);

                    // Convert.ToDateTime returns DateTime.MinValue for a null string, so a missing
                    // second entry fails the year check and leaves rnrNextBackup empty; a real
                    // next run time has its dashes replaced with slashes.
                    DateTime paramTimeTask = Convert.ToDateTime(dicTask.ElementAtOrDefault(1).Value, ci);

                    if (dicTask.ElementAtOrDefault(1).Value != null && paramTimeTask.Year > 1950)
                    {
                        backupInfo.rnrNextBackup = dicTask.ElementAtOrDefault(1).Value.Replace("-", "/");
                    }
                    else
                    {
                        backupInfo.rnrNextBackup = string.Empty;
                    }
                }

                //get information about last backup
                DateTime refTime = DateTime.MinValue;
                DateTime currTime = DateTime.MinValue;
                strKey = @"SOFTWARE\Wow6432Node\Evritra\Rescue and Recovery\Backups\";
                using (RegistryKey key32Backups = RegistryClass.GetRegistry(strKey))
                {
                    if (key32Backups == null)
                    {
                        strKey = @"SOFTWARE\Evritra\Rescue and Recovery\Backups";
                    }
                }
                using (RegistryKey keyBackup = RegistryClass.GetRegistry(strKey))
                {
                  if (keyBackup == null)
                  {
                      backupInfo.rnrLastBackup = string.Empty;
                  }
                  else 
                  {
                      // Each destination kind is probed on its own; for a kind with subkeys only
                      // the one named SubKeyCount - 1 is read, e.g. with three subkeys it opens
                      // "2".
                      string[] subKeyOSKind = { @"\Local\", @"\Optical\", @"\USB\", @"\Network\" };
                      foreach (string subKeyType in subKeyOSKind)
                      {
                          // fetch the first subkey of every OS
                          using (RegistryKey keyBackupOS = RegistryClass.GetRegistry(strKey + subKeyType))
                          {
                              if (keyBackupOS != null && keyBackupOS.SubKeyCount > 0)
                              {
                                  using (RegistryKey keyBackupList = RegistryClass.GetRegistry(strKey + subKeyType + (keyBackupOS.SubKeyCount - 1).ToString()))
                                  {
                                      // fetch all information of every backup
                                      if (keyBackupList != null && keyBackupList.GetValue("DisplayDate") != null)
                                      {
                                          try
                                          {
                                              // DisplayDate is parsed with en-GB rules, so the day
                                              // comes before the month; a value that fails to
                                              // parse is logged and treated as DateTime.MinValue.
                                              currTime = Convert.ToDateTime(keyBackupList.GetValue("DisplayDate"), new CultureInfo("en-GB"));
                                          }
                                          catch (Exception exc)
                                          {
                                              LORRILIA.Core.Logger.getInstance().error("Error converting date - " + exc.Message);
                                              currTime = DateTime.MinValue;
                                          }
                                          // refTime keeps the latest date seen so far and currTime
                                          // is raised to it, so after the loop currTime is the
                                          // newest DisplayDate of all kinds; e.g. a later Local
                                          // date followed by an earlier USB date leaves currTime
                                          // at the Local date.
                                          if (refTime > currTime)
                                          {
                                              currTime = refTime;
                                          }
                                          else
                                          {
                                              refTime = currTime;
                                          }
                                      }
                                  }
                              }
                          }
                      }
                      // if there is no backup - all methods of last backup return null
                      if (currTime == DateTime.MinValue)
                      {
                          // MinValue here means no kind yielded a readable DisplayDate.
                          backupInfo.rnrLastBackup = string.Empty;
                      }
                      else
                      {
                          // Dots in the formatted date are turned into slashes.
                          backupInfo.rnrLastBackup = Util.GetFormattedDate(currTime).Replace(".", "/");
                      }
                  }
                }
            }
            else
            {
                // Without FileLog, status, location and next backup are blanked, while rnrCanceled
                // keeps what the registry gave.
                backupInfo.rnrStatus = false.ToString().ToLower();
                backupInfo.rnrBackupLocation = string.Empty;
                backupInfo.rnrNextBackup = string.Empty;
            }

            return backupInfo;
        }

        /// <summary>
        /// Reads FileLog once from top to bottom, and for each marker the last matching line wins
        /// because every match overwrites the earlier value. Only lines longer than 65 characters
        /// are examined, so shorter lines never match any marker.
        /// </summary>
        private static void ReadLogFileAndSetStrings(ref string lastBackup, ref string lastUpdate, ref string lastRunning,
            ref string lastApp, ref string bkpCancelled, ref string oldLastBackup, ref int positionStr, ref string lastBackupLocation)
        {
            using (StreamReader stream = new StreamReader(FileLog))
            {
                string line = null;
                while ((line = stream.ReadLine()) != null)
                {
                    if (line.Length > 65)
                    {
                        if (line.IndexOf("RescueRecovery: update task=\"LaunchRnR\" trigger=RnRTrigger") >= 0)
                        {
                            lastUpdate = line;
                        }

                        if (line.IndexOf("RescueRecovery: Running:") >= 0)
                        {
                            lastRunning = line;
                        }

                        if (line.IndexOf("rrstrigger.exe") >= 0)
                        {
                            lastApp = line;
                            // Records where "rrstrigger.exe" starts within that line.
                            positionStr = line.IndexOf("rrstrigger.exe");
                        }

                        // The previous backup line is saved before being replaced so that a later
                        // "Backup Canceled" can restore it; e.g. the lines Started A, Started B,
                        // Canceled leave lastBackup as A.
                        if (line.IndexOf("BackupThread Started") >= 0)
                        {
                            if (lastBackup.Length > 0)
                            {
                                oldLastBackup = lastBackup;
                            }

                            lastBackup = line;
                        }

                        if (line.IndexOf("BACKUP location") >= 0 || line.IndexOf("backup local") >= 0)
                        {
                            lastBackupLocation = line;
                        }

                        if (line.IndexOf("Backup Canceled") >= 0)
                        {
                            bkpCancelled = line;
                            lastBackup = oldLastBackup;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills the result from OneKey's status INI file: rnrInstalled becomes "false",
        /// rnrLastBackup comes from V_time parsed with the given culture, and every other RnR field
        /// is blanked. A null backupInfo is ignored.
        /// </summary>
        private void SetEvritraBackupInfoFromRegistry(CultureInfo ci, EvritraBackupInfo backupInfo)
        {
            if (backupInfo != null)
            {
                backupInfo.rnrInstalled = false.ToString().ToLower();
                backupInfo.rnrApp = string.Empty;

                string lastOnekeyBackup;
                IniFile onekeyConfigFile    = new IniFile(@"C:\ProgramData\OneKey Recovery\SSStatus.ini");
                lastOnekeyBackup = onekeyConfigFile.IniReadValue("System backup & recovery", "V_time");
                
                // An empty V_time means no recorded OneKey backup; a non-empty value that is not a
                // valid date in the given culture makes Convert.ToDateTime throw.
                if (lastOnekeyBackup != "")
                {
                    DateTime paramTimeBackup = Convert.ToDateTime(lastOnekeyBackup, ci);
                    backupInfo.rnrLastBackup = Util.GetFormattedDate(paramTimeBackup);
                }
                else
                {
                    backupInfo.rnrLastBackup = string.Empty;
                }

                backupInfo.rnrCanceled = string.Empty;
                backupInfo.rnrStatus = string.Empty;
                backupInfo.rnrNextBackup = string.Empty;
                backupInfo.rnrBackupLocation = string.Empty;

            }
        }

        /// <summary>
        /// Marks RnR as not installed and clears every other RnR field; oneKeyPath is left as it
        /// is. A null backupInfo is ignored.
        /// </summary>
        private void SetEmptyEvritraBackupInfo(EvritraBackupInfo backupInfo)
        {
            if (backupInfo != null)
            {
                backupInfo.rnrInstalled = false.ToString().ToLower();
                backupInfo.rnrApp = string.Empty;
                backupInfo.rnrLastBackup = string.Empty;
                backupInfo.rnrCanceled = string.Empty;
                backupInfo.rnrStatus = string.Empty;
                backupInfo.rnrNextBackup = string.Empty;
                backupInfo.rnrBackupLocation = string.Empty;
            }
        }

        /// <summary>
        /// Checks the destination flags in the fixed order BackupLocal, BackupSecond,
        /// BackupNetwork, BackupUSB and reports the first one whose value reads "1". When none is
        /// set, rnrBackupLocation is left unchanged. Does nothing for an empty key path or a null
        /// backupInfo.
        /// </summary>
        private void SetRnRBackupLocation(EvritraBackupInfo backupInfo, string keyWindowsRegistry)
        {
            if (keyWindowsRegistry != string.Empty && backupInfo != null)
            {
                using (RegistryKey keyBackupLocation = RegistryClass.GetRegistry(@keyWindowsRegistry))
                {
                    if (keyBackupLocation != null)
                    {
                        object valueBkp = keyBackupLocation.GetValue("BackupLocal");
                        object valueBkp2 = valueBkp;
                        if (valueBkp != null &&
                            StringHelper.Equals(valueBkp2.ToString(), "1"))
                        {
                            backupInfo.rnrBackupLocation = "Primary Hard Drive";
                        }
                        else
                        {
                            valueBkp = keyBackupLocation.GetValue("BackupSecond");
                            valueBkp2 = valueBkp;
                            if (valueBkp != null &&
                                StringHelper.Equals(valueBkp2.ToString(), "1"))
                            {
                                backupInfo.rnrBackupLocation = "Second Hard Drive";
                            }
                            else
                            {
                                valueBkp = keyBackupLocation.GetValue("BackupNetwork");
                                valueBkp2 = valueBkp;
                                if (valueBkp != null &&
                                    StringHelper.Equals(valueBkp2.ToString(), "1"))
                                {
                                    backupInfo.rnrBackupLocation = "Network";
                                }
                                else
                                {
                                    valueBkp = keyBackupLocation.GetValue("BackupUSB");
                                    valueBkp2 = valueBkp;
                                    if (valueBkp != null &&
                                        StringHelper.Equals(valueBkp2.ToString(), "1"))
                                    {
                                        backupInfo.rnrBackupLocation = "USB Hard Drive";
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get OneKey Recovery Executable path
        /// </summary>
        /// <param name="KeyWindowsRegistryOneKey">OneKey Recovery Windows Registry key</param>
        /// <returns>Full path of OneKey Recovery</returns>
        public static string GetPathOneKey(string KeyWindowsRegistryOneKey)
        {
            // The key given as the parameter is tried first, and only when it lacks InstallPath is
            // the constant KeyWindowsRegistryOneKey2 tried. Returns the install folder joined with
            // the executable name, or an empty string when neither key has InstallPath.
            string onekeyPath = "";

            using (RegistryKey keyOneKey = RegistryClass.GetRegistry(@KeyWindowsRegistryOneKey))
            {
                if (keyOneKey != null && keyOneKey.GetValue("InstallPath") != null)
                {
                    onekeyPath = Path.Combine(
                        keyOneKey.GetValue("InstallPath").ToString(),
                        "OneKey Recovery.exe");
                }
                else
                {
                    using (RegistryKey keyOneKeyWow = RegistryClass.GetRegistry(@KeyWindowsRegistryOneKey2))
                    {
                        if (keyOneKeyWow != null && keyOneKeyWow.GetValue("InstallPath") != null)
                        {
                            onekeyPath = Path.Combine(
                                keyOneKeyWow.GetValue("InstallPath").ToString(),
                                "OneKey Recovery.exe");
                        }
                    }
                }
            }
            return onekeyPath;
        }

        /// <summary>
        /// Check if File History is enabled in the machine - only valid for WIN8+
        /// </summary>
        /// <returns>true -> is enabled | false -> is disabled or it isn't a WIN8+ OS</returns>
        public Boolean FileHistoryEnabled(Boolean isWin8)
        {
            // Platforms older than Win8 return false without touching the disk.
            Boolean filehistoryenabled = false;
            if (isWin8)     //if WIN8+
            {
                // Derives the local application data folder by replacing "\Roaming" in the roaming
                // AppData path, then appends the File History configuration folder and
                // Config1.xml.
                string fileconfig = LORRILIA.Core.Util.AppDataPath.Replace(@"\Roaming", @"\Local\Microsoft\Windows\FileHistory\Configuration");
                string filename = @"Config1.xml";
                fileconfig = Path.Combine(fileconfig, filename);

                XmlDocument xmlfile = new XmlDocument();
                try
                {
                    xmlfile.Load(fileconfig);
                    // Only a DPStatus of "ENABLED", in any letter case, counts as on. Only
                    // IOException is caught, so a missing file gives false while malformed XML or
                    // a missing element still throws.
                    string filehistorystatus = xmlfile["DataProtectionUserConfig"]["DPStatus"].InnerText;
                    if (filehistorystatus.Equals("ENABLED", StringComparison.InvariantCultureIgnoreCase))
                        filehistoryenabled = true;
                }
                catch (IOException) { }
            }

            return filehistoryenabled;
        }

        /// <summary>
        /// Get OneKey Recovery executable path
        /// </summary>
        /// <param name="onekeyRegistryKey">OneKey Recovery Path Registry Key</param>
        /// <returns>File path</returns>
        public string GetOneKeyRecoveryPath(string onekeyRegistryKey)
        {
            // Tries the native OneKey constant key first, opening it a second time to read
            // InstallPath, then the Wow6432Node constant key; the result is the executable path or
            // an empty string.
            string onekeyPath = string.Empty;

            using (RegistryKey keyOneKey = RegistryClass.GetRegistry(@KeyWindowsRegistryOneKey))
            {
                if (keyOneKey != null && keyOneKey.GetValue("InstallPath") != null)
                {
                    using (RegistryKey keyOneKeyPath = RegistryClass.GetRegistry(@KeyWindowsRegistryOneKey))
                    {
                        object valueOneKey = keyOneKeyPath.GetValue("InstallPath");
                        if (valueOneKey != null)
                        {
                            onekeyPath = Path.Combine(valueOneKey.ToString(), @"OneKey Recovery.exe");
                        }
                    }
                }
                else
                {
                    using (RegistryKey keyOneKey64 = RegistryClass.GetRegistry(@KeyWindowsRegistryOneKey2))
                    {
                        if (keyOneKey64 != null && keyOneKey64.GetValue("InstallPath") != null)
                        {
                            onekeyPath = Path.Combine(keyOneKey64.GetValue("InstallPath").ToString(), @"OneKey Recovery.exe");
                        }
                    }
                }
            }
            return onekeyPath;
        }

        /// <summary>
        /// Checks if some applications are installed to supersede Device Monitor Backup
        /// </summary>
        /// <returns>true (yes) | false(no)</returns>
        public bool IsUsingAnotherTool()
        {
            // Passing true makes SettingsMonitorBusiness drop its cached settings and read them
            // again, so BackupOther reflects the current state.
            SettingsMonitorBusiness mbSettingsMonitorBusiness = new SettingsMonitorBusiness(new LORRILIA.Modules.SystemInformation.Data.DataFactory());
            SettingsInfo msiSeetingsMonitorInfo = mbSettingsMonitorBusiness.GetInformation(true);
            return msiSeetingsMonitorInfo.BackupOther;
        }

        /// <summary>
        /// Get last successful backup of Windows Backup
        /// </summary>
        /// <returns>Formatted date of the last successful backup | empty if there is none</returns>
        private string GetLastSuccessfulBackupDate()
        {
            // LastSuccess is read as a Windows FILETIME value in UTC, converted to local time and
            // formatted. Any failure goes to ErrorHandler and leaves the result empty, which
            // GetWindowsBackupInfo treats as no successful backup.
            string retDate = "";

            try
            {
                using (RegistryKey keyStatus = RegistryClass.GetRegistry(KEYWINDOWSREGISTRY + "Status"))
                {
                    if (keyStatus != null)
                    {
                        object windowsLastBackup = keyStatus.GetValue("LastSuccess");
                        if (windowsLastBackup != null)
                        {
                            long ticks = Convert.ToInt64(windowsLastBackup.ToString());
                            DateTime lastSuccess = TimeZoneInfo.ConvertTime(DateTime.FromFileTimeUtc(ticks), TimeZoneInfo.Local);
                            retDate = Util.GetFormattedDate(lastSuccess);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);
            }

            return retDate;
        }

        /// <summary>
        /// Runs File History setup and returns its console output
        /// </summary>
        public static string RunFH(bool is64BitOS)
        {
            string consoleOutput = string.Empty;
            string appPath = Util.LORRILIAAppPath;
            string fileName = @"FileHistory\fhsetup.exe";

            // The 64-bit tool is picked for a 64-bit OS; both live under the FileHistory folder of
            // the application path.
            if (is64BitOS)
            {
                fileName = @"FileHistory\fhsetup64.exe";
            }

            fileName = Path.Combine(appPath, fileName);
            ProcessStartInfo psi = new ProcessStartInfo(fileName);
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            psi.CreateNoWindow = true;

            using (Process process = Process.Start(psi))
            {
                StreamWriter commandInput = process.StandardInput;
                StreamReader commandOutput = process.StandardOutput;
                // Closing standard input at once gives the tool end of input, so it cannot wait
                // for keyboard input.
                commandInput.Close();

                // Blocks until the process closes its output; only standard output is captured.
                consoleOutput = commandOutput.ReadToEnd();
            }
            return consoleOutput;
        }
    }
}
