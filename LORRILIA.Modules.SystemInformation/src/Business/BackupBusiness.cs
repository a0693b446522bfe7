/*
 * Gathers backup state for the machine from two sources and merges it into one BackupInfo: the
 * Windows backup and File History details come from the data object, and the RnR recovery tool
 * details are read from the registry, a log file, an INI file and a scheduled task. GetInformation
 * drives the flow. It queries File History first, copies the Windows backup and RnR values field
 * by field, builds an alert from the age of the newest backup unless another tool is reported, and
 * then sets the return code. GetMainAlert later compares that alert with an existing list. The
 * static members report through string dictionaries whose values are text such as "true", "false"
 * or empty. Dates are parsed with en-US, except registry DisplayDate values, which use en-GB.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.NetworkInformation;
using System.Security.Principal;

using Microsoft.Win32;

using LORRILIA.Core;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Configuration;
using LORRILIA.Core.Helper;
using LORRILIA.Core.Security;
using LORRILIA.Core.Scheduler;
using LORRILIA.Modules.SystemInformation.Data;
using LORRILIA.Modules.SystemInformation.Entity;
using LORRILIA.Modules.SystemInformation.Enumeration;

namespace LORRILIA.Modules.SystemInformation.Business
{
    /// <summary>
    /// Class BackupBusiness.
    /// </summary>
    internal class BackupBusiness : 
        Business<BackupInfo, IBackupData> 
    {
        #region Constants

        /// <summary>
        /// The DEFAULT_CULTURE_INFO
        /// </summary>
        private const string DEFAULT_CULTURE_INFO = "en-US";

        // Used by GetAlert()
        /// <summary>
        /// The ALERT_NO_TOOL
        /// </summary>
        private const string ALERT_NO_TOOL = "BackupNoCriticalNoTools";
        /// <summary>
        /// The ALERT_FIRST_BACKUP
        /// </summary>
        private const string ALERT_FIRST_BACKUP = "FirstBackup";
        /// <summary>
        /// The ALERT_FILE_HISTORY_DISABLED
        /// </summary>
        private const string ALERT_FILE_HISTORY_DISABLED = "FHDisabled";
        /// <summary>
        /// The ALERT_BACKUP_30
        /// </summary>
        private const string ALERT_BACKUP_30 = "BackupNoCritical30";
        /// <summary>
        /// The ALERT_BACKUP_60
        /// </summary>
        private const string ALERT_BACKUP_60 = "BackupCritical60";

        /// <summary>
        /// The folder windows backup
        /// </summary>
        public const string FolderWindowsBackup = @"\Microsoft\Windows\WindowsBackup";
        /// <summary>
        /// The folder RNR
        /// </summary>
        public const string FolderRnr = @"\TVT";
        /// <summary>
        /// The task backup
        /// </summary>
        public const string TaskBackup = "AutomaticBackup";
        /// <summary>
        /// The task backup RNR
        /// </summary>
        public const string TaskBackupRnr = "LaunchRnR";

        /// <summary>
        /// The file log
        /// </summary>
        public const string FileLog = @"C:\swshare\rr.log";

        /// <summary>
        /// The key windows registry one key
        /// </summary>
        public const string KeyWindowsRegistryOneKey = @"SOFTWARE\Evritra\OneKey App\OneKey Recovery";
        /// <summary>
        /// The key windows registry one key2
        /// </summary>
        public const string KeyWindowsRegistryOneKey2 = @"SOFTWARE\Wow6432Node\Evritra\OneKey App\OneKey Recovery";
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupBusiness"/> class.
        /// </summary>
        public BackupBusiness()
        {
            // Creates its own BackupData instead of passing one to the base constructor. The other
            // constructor lets a caller supply any IBackupData.
            this.bs = new BackupData();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackupBusiness"/> class.
        /// </summary>
        /// <param name="data">The data.</param>
        public BackupBusiness(IBackupData data)
            : base(data)
        {
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Determines whether the backup monitoring is valid.
        /// </summary>
        /// <returns><c>true</c> if the backup is valid, <c>false</c> otherwise.</returns>
        public override bool IsValid()
        {
            // Returns false for every call. SetReturnCode calls base.IsValid() explicitly, so this
            // override has no effect on the return code.
            return false;
        }

        /// <summary>
        /// Gets the flag.
        /// </summary>
        /// <returns>CustomFlagsEnum.</returns>
        public override CustomFlagsEnum GetFlag()
        {
            return CustomFlagsEnum.System_ShowBackup;
        }

        /// <summary>
        /// Gets the alerts information, which are not in the given list
        /// </summary>
        /// <param name="alerts">List of alerts</param>
        /// <param name="result">Backup information</param>
        /// <returns>Alert object which is not in the argument list</returns>
        public override Alert GetMainAlert(List<Alert> alerts, BackupInfo result)
        {
            // Stays null unless result, result.Alert and alerts are all non-null. A null alerts
            // list therefore leaves IsNewAlert untouched and yields null.
            Alert newAlert = null;

            if (result != null && result.Alert != null)
            {
                // An alert whose Id is missing from the list is flagged as new. The list itself is
                // never modified.
                if (alerts != null && !alerts.Any(a => a.Id == result.Alert.Id))
                {
                    result.Alert.IsNewAlert = true;
                }

                // The alert is returned unless the list already holds the same Id with
                // RemindMeType 0 or above. Example: a list entry with the same Id and RemindMeType
                // -1 leaves IsNewAlert false, but the alert is still returned.
                if (alerts != null && !alerts.Any(a => a.RemindMeType > -1 && a.Id == result.Alert.Id))
                {
                    newAlert = result.Alert;
                }
            }

            return newAlert;
        }

        /// <summary>
        /// Gets the backup Alert
        /// </summary>
        /// <param name="backupInfo">Backup information</param>
        /// <param name="isWindows8">If the O.S. is Windows 8</param>
        /// <returns>Alert</returns>
        private Alert GetAlert(BackupInfo backupInfo, bool isWindows8)
        {
            Alert alert = null;
            // Fixes parsing to the month-first en-US format, so the stored date strings parse the
            // same way whatever the machine's culture.
            CultureInfo culture = new CultureInfo(DEFAULT_CULTURE_INFO);

            // There isn't any alert to be registered
            if (backupInfo != null && !backupInfo.isFileHistory)
            {
                // Reached only when File History is off. With File History on, or with a null
                // backupInfo, the method returns null.
                alert = new Alert();

                // All backup alerts share this fixed Id, and GetMainAlert matches on it, so at
                // most one backup alert is tracked at a time.
                alert.Id = "BackupPerformance";
                alert.Title = "BackupAlertBackupTitle";
                alert.Category = "BackupPerformance";
                alert.Module = "backupScreen";
                alert.Menu = "system";
                alert.ImgToken = "backupAlert";
                alert.TargetPipe = null;
                alert.Ignored = false;
                alert.Visible = true;

                // The no-tool rule is checked only outside Windows 8. It fires when RnR is
                // reported as not installed or disabled (compared with the text of
                // false.ToString()) and neither tool supplies a last backup date.
                if (!isWindows8)
                {
                    // Alert are created in a sequence, if there isn't a backup alert to display, return null
                    if ((StringHelper.Equals(backupInfo.rnrInstalled, false.ToString()) ||
                        StringHelper.Equals(backupInfo.rnrStatus, false.ToString())) &&
                        (backupInfo.rnrLastBackup == string.Empty &&
                        backupInfo.winLastBackup == string.Empty))
                    {
                        alert.Type = "NonCritical";
                        alert.Description = ALERT_NO_TOOL;
                    }
                }

                // A null Type means no earlier rule matched, and the date rules below still get a
                // chance to set it.
                if (alert.Type == null)
                {
                    DateTime winLastBackupDate, rnrLastBackupDate, lastBackupDate;

                    if (backupInfo.rnrLastBackup == string.Empty &&
                        backupInfo.winLastBackup == string.Empty)
                    {
                        // With no date from either tool, Windows 8 gets the File History disabled
                        // message and other versions get the first-backup prompt. Outside Windows
                        // 8, this point is reached only when RnR was not reported as missing or
                        // disabled.
                        if (isWindows8)
                        {
                            alert.Type = "NonCritical";
                            alert.Description = ALERT_FILE_HISTORY_DISABLED;
                        }
                        else
                        {
                            alert.Type = "NonCritical";
                            alert.Description = ALERT_FIRST_BACKUP;
                        }
                    }
                    else
                    {
                        // The RnR date is ignored on Windows 8 whenever IsThinkPad() returns true,
                        // so only the Windows date counts there.
                        if (backupInfo.rnrLastBackup == string.Empty ||
                            (isWindows8 && IsThinkPad()))
                        {
                            rnrLastBackupDate = DateTime.MinValue;
                        }
                        else
                        {
                            // Text that en-US cannot parse throws a FormatException. The exception
                            // propagates to GetInformation's catch, so info.Alert stays unset and
                            // SetReturnCode is skipped.
                            rnrLastBackupDate = Convert.ToDateTime(backupInfo.rnrLastBackup, culture);
                        }

                        if (backupInfo.winLastBackup == string.Empty)
                        {
                            DateTime tmpDate = DateTime.MinValue;
                            // Formats DateTime.MinValue and parses it back with the current
                            // culture. Because the day and month are both 01, the result is
                            // midnight of 1 January of year 1, which sorts below any real date.
                            winLastBackupDate = Convert.ToDateTime(tmpDate.ToString("MM/dd/yyyy HH:mm:ss", culture));
                        }
                        else
                        {
                            winLastBackupDate = Convert.ToDateTime(backupInfo.winLastBackup, culture);
                        }

                        // The newer date wins. Example: an RnR backup 40 days ago and a Windows
                        // backup 10 days ago give a 10-day-old last backup.
                        lastBackupDate = rnrLastBackupDate > winLastBackupDate ? rnrLastBackupDate : winLastBackupDate;

                        // Uses local time, matching the local dates parsed above.
                        TimeSpan span = DateTime.Now - lastBackupDate;

                        // Example: 45 days gives the NonCritical 30-day alert, 61 days or more
                        // gives the Critical alert, and under 31 days leaves Type null, so nothing
                        // is raised. If both dates are the minimum value, the span is huge and the
                        // alert is Critical.
                        if (span.TotalDays >= 31 && span.TotalDays < 61)
                        {
                            alert.Type = "NonCritical";
                            alert.Description = ALERT_BACKUP_30;
                        }
                        else if (span.TotalDays >= 61)
                        {
                            alert.Type = "Critical";
                            alert.Description = ALERT_BACKUP_60;
                        }
                    }
                }
            }

            // An alert that was built but never given a Type is dropped, so callers receive either
            // null or a typed alert.
            return (alert != null && alert.Type == null) ? null : alert;
        }

        /// <summary>
        /// Gets the information
        /// </summary>
        /// <returns>Backup information object</returns>
        public override BackupInfo GetInformation()
        {
            // Returned even when a step throws, so callers get a partly filled object instead of
            // an exception.
            BackupInfo info = new BackupInfo();

            try
            {
                bool isWindows8 = new MachineMonitorBusiness(new DataFactory()).IsWin8();
                bool is64bits = new MachineMonitorBusiness(new DataFactory()).Is64Bits();
                // This flag decides which Windows backup details are fetched, and it also makes
                // GetAlert return null when File History is on.
                bool isFileHistory = bs.FileHistoryEnabled(isWindows8);

                info.isFileHistory = isFileHistory;

                // Windows backup information
                WindowsBackupInfo windowsBackupInfo = bs.GetWindowsBackupInfo(isFileHistory, isWindows8);
                // Values are copied field by field, so any new field on the Windows backup info
                // must also be copied here.
                info.winStatus = windowsBackupInfo.winStatus;
                info.winNextBackup = windowsBackupInfo.winNextBackup;
                info.winLastBackup = windowsBackupInfo.winLastBackup;

                // RnR information
                EvritraBackupInfo rnrInfo = bs.GetRnRInformation();
                // Each RnR field is copied as text. GetAlert later compares rnrInstalled,
                // rnrStatus and rnrLastBackup against false.ToString() and string.Empty.
                info.oneKeyPath = rnrInfo.oneKeyPath;
                info.rnrApp = rnrInfo.rnrApp;
                info.rnrBackupLocation = rnrInfo.rnrBackupLocation;
                info.rnrCanceled = rnrInfo.rnrCanceled;
                info.rnrInstalled = rnrInfo.rnrInstalled;
                info.rnrLastBackup = rnrInfo.rnrLastBackup;
                info.rnrNextBackup = rnrInfo.rnrNextBackup;
                info.rnrStatus = rnrInfo.rnrStatus;
                
                // Alert
                if (!bs.IsUsingAnotherTool())
                {
                    // Skipped when another backup tool is reported, which leaves info.Alert null.
                    info.Alert = GetAlert(info, isWindows8);
                }

                // Return code
                SetReturnCode(info);
            }
            catch (Exception e)
            {
                // Any exception, including a date parse failure inside GetAlert, skips the
                // remaining steps, SetReturnCode among them.
                Core.ErrorHandler.getInstance().Handle(e);
            }

            return info;
        }

        /// <summary>
        /// Sets the return code
        /// </summary>
        /// <param name="info">Backup information</param>
        private void SetReturnCode(BackupInfo info)
        {

            // When base.IsValid() is false the code becomes DISABLED_BY_ADMINISTRATOR. Otherwise
            // the current value is kept.
            if (!base.IsValid())
            {
                info.ReturnCode = BackupInfo.BackupReturnCodesEnum.DISABLED_BY_ADMINISTRATOR;
            }

            // The mask with LORRILIA_API_REVERSE_INVALID is applied in every case, whichever
            // branch ran above.
            info.ReturnCode &= (BackupInfo.BackupReturnCodesEnum)UtilsEnum.LORRILIA_API_REVERSE_INVALID;
        }

        /// <summary>
        /// Runs the Recovery and restore.
        /// </summary>
        public static Dictionary<string, string> RunOKR()
        {
            // Reports the outcome through the dictionary rather than by throwing. Result is "true"
            // once Process.Start returns, and "false" with an ERRO entry otherwise.
            Dictionary<string, string> resultado = new Dictionary<string, string>();
            try
            {
                // Only the first key is passed in, but GetPathOneKey also tries
                // KeyWindowsRegistryOneKey2. An empty path makes Process.Start throw, which lands
                // in the catch.
                string strOneKey = GetPathOneKey(BackupBusiness.KeyWindowsRegistryOneKey);
                Process.Start(strOneKey);
                
                resultado.Add("Result", "true");
                return resultado;
            }
            catch (Exception e)
            {
                resultado.Add("Result", "false");
                resultado.Add("ERRO", e.Message + " - " + e.StackTrace);

                return resultado;
            }
        }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// Gets the rn r information.
        /// </summary>
        [Obsolete("Is still being used in some Controller methods and Recovery media business. As soon as those are refactored, remove this.")]
        public static Dictionary<string, string> GetRnRInformation()
        {
            // qt is read only at the rnrCanceled fallback below and keeps its starting value of
            // zero through this method.
            int qt = 0;
            // Keys written are oneKeyPath, rnrInstalled, rnrApp, rnrLastBackup, rnrCanceled,
            // rnrStatus, rnrNextBackup, rnrBackupLocation, and ERRO on failure. Add throws on a
            // duplicate key, so each path must add a key only once.
            Dictionary<string, string> returnDictionary = new Dictionary<string, string>();
            CultureInfo CultureUSIng = new CultureInfo(DEFAULT_CULTURE_INFO);
            try
            {
                // In the not-installed branch, data holds the INI backup time. In the installed
                // branch, the log scan reuses data and line to track start lines.
                String data = "";
                String line = "";
                String nodeKey = "SOFTWARE\\Wow6432Node\\Evritra\\Rescue and Recovery\\";

                bool rescueAndRecoveryInstalled;

                // Prefers the 32-bit registry view under Wow6432Node and falls back to the native
                // path when that key is absent. The same pattern repeats for each key below.
                using (RegistryKey Evritra = RegistryClass.GetRegistry(nodeKey))
                {
                    if (Evritra == null)
                        nodeKey = @"Software\Evritra\Rescue and Recovery\";
                }

                using (RegistryKey Evritra = RegistryClass.GetRegistry(nodeKey))
                {
                    // RnR counts as installed only when the chosen key opens. The key is disposed
                    // straight away, and only the flag is kept.
                    rescueAndRecoveryInstalled = (Evritra != null);
                }

                if (!rescueAndRecoveryInstalled) // Is RnR Installed
                {
                    // Stays empty unless IsIdeaFamily() is true and GetPathOneKey finds an install
                    // path.
                    string strOneKey = "";

                    // Is idea
                    if (new FPSMBiosMonitorBusiness(new DataFactory()).IsIdeaFamily())
                        strOneKey = GetPathOneKey(KeyWindowsRegistryOneKey);

                    returnDictionary.Add("oneKeyPath", strOneKey);

                    // With no path, every field is empty and rnrInstalled is "false", so GetAlert
                    // treats the machine as having no RnR date.
                    if (returnDictionary["oneKeyPath"].Length == 0)
                    {
                        returnDictionary.Add("rnrInstalled", "false");
                        returnDictionary.Add("rnrApp", string.Empty);
                        returnDictionary.Add("rnrLastBackup", string.Empty);
                        returnDictionary.Add("rnrCanceled", string.Empty);
                        returnDictionary.Add("rnrStatus", string.Empty);
                        returnDictionary.Add("rnrNextBackup", string.Empty);
                        returnDictionary.Add("rnrBackupLocation", string.Empty);
                    }
                    else
                    {
                        // Is OneKey Installed 
                        returnDictionary.Add("rnrInstalled", "false");
                        // rnrInstalled remains "false" here too; only rnrLastBackup can be filled,
                        // from the INI file.
                        returnDictionary.Add("rnrApp", string.Empty);

                        // A non-empty V_time value that fails en-US parsing throws. The dictionary
                        // is then returned with an ERRO entry and only the keys added so far.
                        IniFile OneKeyFile = new IniFile(@"C:\ProgramData\OneKey Recovery\SSStatus.ini");
                        data = OneKeyFile.IniReadValue("System backup & recovery", "V_time");

                        if (!string.IsNullOrEmpty(data))
                        {
                            DateTime dtValue = Convert.ToDateTime(data, CultureUSIng);
                            returnDictionary.Add("rnrLastBackup", Core.Util.GetFormattedDate(dtValue));
                        }
                        else
                        {
                            returnDictionary.Add("rnrLastBackup", string.Empty);
                        }

                        returnDictionary.Add("rnrCanceled", string.Empty);
                        returnDictionary.Add("rnrStatus", string.Empty);
                        returnDictionary.Add("rnrNextBackup", string.Empty);
                        returnDictionary.Add("rnrBackupLocation", string.Empty);
                    }

                    return returnDictionary;
                }

                // From here on RnR is installed, and oneKeyPath is filled by the same two-key
                // lookup that RunOKR uses.
                returnDictionary.Add("rnrInstalled", "true");
                returnDictionary.Add("oneKeyPath", GetPathOneKey(KeyWindowsRegistryOneKey));

                #region Recupera o caminho da instalação
                // Filled from the registry InstallPath if present. Otherwise it is later taken
                // from the log file.
                string caminhoAplicacao = string.Empty;
                using (RegistryKey Evritra = RegistryClass.GetRegistry(nodeKey))
                {
                    if (Evritra.GetValue("InstallPath") != null)
                        caminhoAplicacao = Evritra.GetValue("InstallPath").ToString();
                }
                #endregion

                nodeKey += @"Backups\Local\";

                #region Registry code 32 or 64 bits
                // Same 32-bit-first lookup, this time for the Usage settings key that holds the
                // cancel count.
                nodeKey = @"SOFTWARE\Wow6432Node\Evritra\Rescue and Recovery\Settings\Usage\";
                using (RegistryKey Evritra = RegistryClass.GetRegistry(nodeKey))
                {
                    if (Evritra == null)
                        nodeKey = @"Software\Evritra\Rescue and Recovery\Settings\Usage\";
                }

                // Canceled
                using (RegistryKey infoBRNodeKey = RegistryClass.GetRegistry(nodeKey))
                {
                    if (infoBRNodeKey == null)
                    {
                        // A missing key leaves rnrCanceled empty, which lets the log step fill it
                        // in later.
                        returnDictionary.Add("rnrCanceled", string.Empty);
                    }
                    else
                    {
                        using (RegistryKey InfoBR = RegistryClass.GetRegistry(nodeKey))
                        {
                            // A key without a BackupsCanceled value reports "0" rather than empty,
                            // so the log fallback is not used.
                            returnDictionary.Add("rnrCanceled",
                                InfoBR.GetValue("BackupsCanceled") == null
                                    ? "0"
                                    : InfoBR.GetValue("BackupsCanceled").ToString());
                        }
                    }
                }

                // Rescue and Recovery backup location
                nodeKey = @"SOFTWARE\Wow6432Node\Evritra\Rescue and Recovery\Settings\Backup";
                using (RegistryKey infoBRNodeKey = RegistryClass.GetRegistry(nodeKey))
                {
                    if (infoBRNodeKey == null)
                        nodeKey = @"Software\Evritra\Rescue and Recovery\Settings\Backup\";
                }

                using (RegistryKey infoBRNodeKey = RegistryClass.GetRegistry(nodeKey))
                {
                    if (infoBRNodeKey == null)
                    {
                        // With no Backup settings key, the location is empty.
                        returnDictionary.Add("rnrBackupLocation", string.Empty);
                    }
                    else
                    {
                        // Local is set first and then overridden, in priority order Second, then
                        // Network, then USB. Example: BackupLocal=1 and BackupNetwork=1 give
                        // "Network". If no flag is "1", the key is never added here.
                        using (RegistryKey InfoBR = RegistryClass.GetRegistry(nodeKey))
                        {
                            // Escondi primeiro o Local.
                            if (InfoBR.GetValue("BackupLocal") != null && StringHelper.Equals(InfoBR.GetValue("BackupLocal").ToString(), "1"))
                                returnDictionary.Add("rnrBackupLocation", "Primary Hard Drive");

                            // e só mostre caso não exista nada que possua prioridade sobre o Local.
                            if (InfoBR.GetValue("BackupSecond") != null && StringHelper.Equals(InfoBR.GetValue("BackupSecond").ToString(), "1"))
                                returnDictionary["rnrBackupLocation"] = "Second Hard Drive";
                            else
                                if (InfoBR.GetValue("BackupNetwork") != null && StringHelper.Equals(InfoBR.GetValue("BackupNetwork").ToString(), "1"))
                                    returnDictionary["rnrBackupLocation"] = "Network";
                                else
                                    if (InfoBR.GetValue("BackupUSB") != null && StringHelper.Equals(InfoBR.GetValue("BackupUSB").ToString(), "1"))
                                        returnDictionary["rnrBackupLocation"] = "USB Hard Drive";
                        }
                    }
                }

                #endregion
                // Next and Last services
                string linha = "";
                string ultimaLigacao = "";
                // Same path as the FileLog constant.
                string fileLog = @"C:\swshare\rr.log";
                string ultimaLinha = "";
                string instalPath = "";
                int posTrigger = 0;

                // Everything that follows depends on the log file. Without it, the else branch at
                // the end adds only status, location and next backup.
                if (File.Exists(fileLog))
                {
                    using (StreamReader StreamReader = new StreamReader(fileLog))
                    {
                        while ((linha = StreamReader.ReadLine()) != null)
                        {
                            // Lines of 65 characters or fewer are skipped before any marker is
                            // searched.
                            if (linha.Length <= 65)
                                continue;
                            // Verifica se a próxima execução está habilitada ou não
                            if (linha.IndexOf("RescueRecovery: update task=\"LaunchRnR\" trigger=RnRTrigger") >= 0)
                                ultimaLinha = linha;

                            if (linha.IndexOf("RescueRecovery: Running:") >= 0)
                                instalPath = linha;

                            // registrando o ultimo rrstrigger.exe	
                            if (linha.IndexOf("rrstrigger.exe") >= 0)
                            {
                                // Keeps the last line that mentions the trigger executable, along
                                // with its position. The install path is cut from this line below.
                                ultimaLigacao = linha;
                                posTrigger = linha.IndexOf("rrstrigger.exe");
                            }

                            // Pega informação sobre a partida do serviço de backup
                            if (linha.IndexOf("BackupThread Started") >= 0)
                            {
                                // data holds the latest start line and line holds the one before
                                // it. A cancel line copies line back into data, so a cancelled run
                                // is rolled back to the previous start.
                                if (data.Length > 0)
                                    line = data;
                                data = linha;
                            }

                            if (linha.IndexOf("Backup Canceled") >= 0)
                                data = line;
                        }
                    }

                    if (returnDictionary["rnrCanceled"] == string.Empty)
                    {
                        // Used only when the registry left rnrCanceled empty. Since qt is still
                        // zero, the value written is "0".
                        returnDictionary["rnrCanceled"] = (qt / 2).ToString();
                    }
                    // Pega o local de instalação do RnR
                    if (caminhoAplicacao == string.Empty)
                    {
                        int pos = ultimaLigacao.IndexOf("RescueRecovery: Running:");
                        // The offset 25 skips the 24-character "RescueRecovery: Running:" marker
                        // plus one space. Example: "...RescueRecovery: Running:
                        // C:\X\rrstrigger.exe" yields "C:\X\", the text up to the executable name.
                        if (pos >= 0 && posTrigger >= pos + 25)
                            caminhoAplicacao = ultimaLigacao.Substring(pos + 25, posTrigger - (pos + 25));
                    }

                    // Verifica se algum claculo deu errado
                    DirectoryInfo testProgram = caminhoAplicacao.Length > 0 ? new DirectoryInfo(caminhoAplicacao) : null;

                    // An install path that is empty or not an existing directory makes RnR count
                    // as absent. A fresh dictionary then replaces everything gathered so far.
                    if (testProgram == null || !testProgram.Exists)
                    {
                        returnDictionary = new Dictionary<string, string>();
                        returnDictionary.Add("rnrInstalled", "false");
                        returnDictionary.Add("oneKeyPath", "");
                        returnDictionary.Add("rnrApp", string.Empty);
                        returnDictionary.Add("rnrLastBackup", string.Empty);
                        returnDictionary.Add("rnrCanceled", string.Empty);
                        returnDictionary.Add("rnrStatus", string.Empty);
                        returnDictionary.Add("rnrNextBackup", string.Empty);
                        returnDictionary.Add("rnrBackupLocation", string.Empty);

                        return returnDictionary;
                    }

                    returnDictionary.Add("rnrApp", caminhoAplicacao);
                    // "True" unless the last Running line contains "disable". With no such line,
                    // instalPath is empty, so the result is also "True".
                    returnDictionary.Add("rnrStatus", (instalPath.IndexOf("disable") < 0).ToString());

                    // verifica a data que o BRW será executado
                    int posInicioTempo = ultimaLinha.IndexOf("time=");
                    DateTime now = DateTime.Now;
                    // Reads the 19 characters after "time=" as an en-US date. A match at position
                    // 0 counts as no match, and the current time is used instead.
                    if (posInicioTempo > 0)
                        now = Convert.ToDateTime((ultimaLinha.Substring(posInicioTempo + 5, 19)).ToString(), CultureUSIng);

                    // Builds today's date with the scheduled hour, minute and second by adding the
                    // differences. Example: the clock at 14:20:05 with a schedule of 02:00:00 adds
                    // -12 h, -20 min and -5 s, giving 02:00:00 today.
                    DateTime dataProximaExecucao = DateTime.Now;
                    dataProximaExecucao = dataProximaExecucao.AddHours(now.Hour - dataProximaExecucao.Hour);
                    dataProximaExecucao = dataProximaExecucao.AddMinutes(now.Minute - dataProximaExecucao.Minute);
                    dataProximaExecucao = dataProximaExecucao.AddSeconds(now.Second - dataProximaExecucao.Second);

                    
                    // antes ou depois - Se tem next time verificar se a hora já passou para carregar o dia de hj ou amanha                  
                    if (ultimaLinha.IndexOf("triggertype=daily") > 0)
                        while (dataProximaExecucao < DateTime.Now)
                            dataProximaExecucao = dataProximaExecucao.AddDays(1);

                    if (ultimaLinha.IndexOf("triggertype=weekly") > 0)
                    {
                        // The single character after "day=" is compared with DayOfWeek, where
                        // Sunday is 0. The loop advances one day at a time until the date is in
                        // the future and on that weekday.
                        string diaSemanaUltimaLinha = ultimaLinha.Substring(ultimaLinha.IndexOf(@"day=") + 4, 1);
                        while (dataProximaExecucao < DateTime.Now || (int)dataProximaExecucao.DayOfWeek != Convert.ToInt16(diaSemanaUltimaLinha.ToString()))
                            dataProximaExecucao = dataProximaExecucao.AddDays(1);
                    }

                    // MONTHLY / Day = 30 / Feb fix
                    if (ultimaLinha.IndexOf("triggertype=monthly") > 0)
                    {
                        int posMonth = ultimaLinha.IndexOf("day=");
                        // The month day runs from just after "day=" to the next space or to the
                        // end of the line. Example: "day=15 x" gives "15".
                        string monthDay = ultimaLinha.Substring(posMonth + 4, ((ultimaLinha.IndexOf(" ", posMonth) < 0) ? ultimaLinha.Length : ultimaLinha.IndexOf(" ", posMonth)) - (posMonth + 4));
                        if (StringHelper.Equals(monthDay, "30") && DateTime.Now.Month == 2)
                        {
                            // A configured day of 30 in February becomes 29 in years divisible by
                            // 4 and 28 otherwise.
                            monthDay = ((28 + ((DateTime.Now.Year % 4 == 0) ? 1 : 0)) + "");
                        }

                        while (dataProximaExecucao < DateTime.Now || dataProximaExecucao.Day != Convert.ToInt16(monthDay.ToString()))
                            dataProximaExecucao = dataProximaExecucao.AddDays(1);
                    }

                    Dictionary<string, string> taskInformation = Task.GetTaskInformation(BackupBusiness.FolderRnr, BackupBusiness.TaskBackupRnr);
                    // The second entry of the task information is parsed first. A null value makes
                    // Convert.ToDateTime return DateTime.MinValue, whose year 1 fails the 1950
                    // check below.
                    DateTime dataTarefa = Convert.ToDateTime(taskInformation.ElementAtOrDefault(1).Value, CultureUSIng);
                    // Accepts the date only when it is present and later than 1950. Dashes are
                    // then replaced with slashes before the value is stored.
                    if (taskInformation.ElementAtOrDefault(1).Value != null && dataTarefa.Year > 1950)
                        returnDictionary.Add("rnrNextBackup", taskInformation.ElementAtOrDefault(1).Value.Replace("-", "/"));
                    else
                        returnDictionary.Add("rnrNextBackup", string.Empty);


                    // Ultimo backup
                    DateTime lastdatabackup = new DateTime();
                    DateTime max = new DateTime();
                    DateTime dtMaxValue = new DateTime();

                    // Same 32-bit-first lookup, now for the Backups key that holds one subkey per
                    // backup location.
                    nodeKey = @"SOFTWARE\Wow6432Node\Evritra\Rescue and Recovery\Backups\";

                    using (RegistryKey registry = RegistryClass.GetRegistry(nodeKey))
                    {
                        if (registry == null)
                        {
                            nodeKey = @"SOFTWARE\Evritra\Rescue and Recovery\Backups";
                        }
                    }


                    using (RegistryKey InfoBR = RegistryClass.GetRegistry(nodeKey))
                    {
                        if (InfoBR == null)
                        {
                            // Without the Backups key, the last backup is reported as empty.
                            returnDictionary.Add("rnrLastBackup", string.Empty);
                        }
                        else
                        {
                            // All four location subkeys are checked, and the newest date across
                            // them wins.
                            string[] vetorDiretorios = { @"\Local\", @"\Optical\", @"\USB\", @"\Network\" };

                            foreach (string sDiretorio in vetorDiretorios)
                            {
                                using (RegistryKey SubKey = RegistryClass.GetRegistry(nodeKey + sDiretorio))
                                {
                                    // Skips locations that are missing or have no child entries.
                                    if (SubKey == null || SubKey.SubKeyCount <= 0) continue;

                                    // Opens the child named SubKeyCount - 1. Example: three
                                    // children open "2".
                                    using (RegistryKey infoBRLocal = RegistryClass.GetRegistry(nodeKey + sDiretorio + (SubKey.SubKeyCount - 1)))
                                    {
                                        if (infoBRLocal != null && infoBRLocal.GetValue("DisplayDate") != null)
                                        {
                                            try
                                            {
                                                // DisplayDate is read day-first in en-GB. A failed
                                                // parse counts as DateTime.MinValue.
                                                lastdatabackup = Convert.ToDateTime(infoBRLocal.GetValue("DisplayDate"), new CultureInfo("en-GB"));
                                            }
                                            catch
                                            {
                                                lastdatabackup = DateTime.MinValue;
                                            }
                                            // max keeps the newest date seen so far, so
                                            // lastdatabackup ends equal to the latest date across
                                            // all locations.
                                            if (max > lastdatabackup)
                                                lastdatabackup = max;
                                            else
                                                max = lastdatabackup;
                                        }
                                    }
                                }
                            }

                            dtMaxValue = lastdatabackup;

                            // 18250 days is about 50 years. Anything older, such as the minimum
                            // value from a failed parse or from no entries, leaves rnrLastBackup
                            // empty.
                            if (dtMaxValue <= DateTime.Today.AddDays(-18250))
                                returnDictionary.Add("rnrLastBackup", string.Empty);
                            else
                                returnDictionary.Add("rnrLastBackup", Core.Util.GetFormattedDate(dtMaxValue).Replace(".", "/"));
                        }
                    }
                }
                else
                {
                    // Without the log file, only status, location and next backup are set. The
                    // indexer either overwrites a location found earlier or adds an empty one.
                    returnDictionary.Add("rnrStatus", "false");
                    returnDictionary["rnrBackupLocation"] = "";
                    returnDictionary.Add("rnrNextBackup", "");
                }

                return returnDictionary;
            }
            catch (Exception e)
            {
                // ERRO joins the message and the stack trace. Keys added before the failure stay
                // in the returned dictionary.
                returnDictionary.Add("ERRO", e.Message + " - " + e.StackTrace);
                return returnDictionary;
            }
        }

        /// <summary>
        /// Gets the path of the OneKey Recovery executable.
        /// </summary>
        [Obsolete("Is still being used by RunOKR (this class and Controller) and GetRnRInformation. As soon as those are removed, remove this.")]
        public static string GetPathOneKey(string KeyWindowsRegistryOneKey)
        {
            // The parameter has the same name as the class constant, so inside this method that
            // name means the argument. The second lookup always uses KeyWindowsRegistryOneKey2.
            string retorno = "";
            using (RegistryKey OneKeyKey = RegistryClass.GetRegistry(KeyWindowsRegistryOneKey))
            {
                if (OneKeyKey != null && OneKeyKey.GetValue("InstallPath") != null)
                {
                    // Appends the fixed executable file name to InstallPath. The result is empty
                    // when neither key has an InstallPath value.
                    retorno = Path.Combine(OneKeyKey.GetValue("InstallPath").ToString(), "OneKey Recovery.exe");
                }
                else // Caso não exista no primeiro é conferido no segundo.
                {
                    using (RegistryKey OneKeyKey2 = RegistryClass.GetRegistry(KeyWindowsRegistryOneKey2))
                    {
                        if (OneKeyKey2 != null && OneKeyKey2.GetValue("InstallPath") != null)
                        {
                            retorno = Path.Combine(OneKeyKey2.GetValue("InstallPath").ToString(), "OneKey Recovery.exe");
                        }
                    }
                }
            }

            return retorno;
        }
        #endregion  
    }
}
