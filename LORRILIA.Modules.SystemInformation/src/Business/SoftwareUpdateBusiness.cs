/*
 * Builds the software-update snapshot for the system module. GetInformation asks the data layer
 * for Windows Update state, hands the same SoftwareUpdatesInfo to the tvsu lookup, and turns both
 * last-update dates into alerts. It then marks alerts whose Id is absent from
 * StaticFields.AlertsXML as new and adjusts ReturnCode. GetMainAlert later picks the one alert to
 * surface against a previously known list. The static GetTVSUInformation and PathTVSU read the
 * same registry locations directly and return plain strings instead of filling the entity.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using LORRILIA.Core;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Core.Security;
using LORRILIA.Modules.SystemInformation.Data;
using LORRILIA.Modules.SystemInformation.Entity;
using LORRILIA.Modules.SystemInformation.Enumeration;
using Microsoft.Win32;
using System.IO;

namespace LORRILIA.Modules.SystemInformation.Business
{
    internal class SoftwareUpdateBusiness : Business<SoftwareUpdatesInfo, ISoftwareUpdateData>
    {
        [Obsolete]
        public const string PathPreLoadTVSU = @"C:\swtools\readyapps\tvsu\";
        private const string DEFAULT_CULTURE_INFO = "en-US";
        /// <summary>
        /// Values written into Alert.Description so the consumer can tell which condition raised
        /// the alert; the Id only separates the Windows Update alert from the tvsu one.
        /// </summary>
        private const string ALERT_WU_AUTOMATIC_UPDATE_DISABLED = "SoftwareUpdateNoAutomaticUpdate";
        private const string ALERT_WU_NEVER_UPDATED = "SoftwareUpdateNeverUpdate_WU";
        private const string ALERT_WU_30 = "SoftwareUpdate30days_WU";
        private const string ALERT_WU_60 = "SoftwareUpdate60days_WU";
        private const string ALERT_TVSU_NOT_INSTALLED = "SoftwareUpdateNotInstaledTVSU";
        private const string ALERT_TVSU_NEVER_UPDATED = "SoftwareUpdateNeverUpdate";
        private const string ALERT_TVSU_30 = "SoftwareUpdate30days_TVSU";
        private const string ALERT_TVSU_60 = "SoftwareUpdate60days_TVSU";

        /// <summary>
        /// Creates its own SoftwareUpdateData as the data source; the other constructor lets a
        /// caller pass an ISoftwareUpdateData through the base class instead.
        /// </summary>
        public SoftwareUpdateBusiness()
        {
            this.bs = new SoftwareUpdateData();
        }

        public SoftwareUpdateBusiness(ISoftwareUpdateData data)
            : base(data)
        {
        }

        public override CustomFlagsEnum GetFlag()
        {
            return CustomFlagsEnum.System_ShowSoftwareUpdates;
        }

        /// <summary>
        /// Marks each alert whose Id is missing from alerts as new. It then returns the first
        /// Critical alert whose Id has no entry there with RemindMeType above -1, else the first
        /// such non-critical one. A null alerts list marks nothing and returns null. Example: [WU
        /// NonCritical, tvsu Critical] against an empty list picks WU, then replaces it with tvsu
        /// and stops; any alerts after that break are not marked new.
        /// </summary>
        public override Alert GetMainAlert(List<Alert> alerts, SoftwareUpdatesInfo result)
        {
            Alert softwareUpdateAlerts = null;
            if (result != null && result.Alerts != null)
            {
                foreach (Alert alert in result.Alerts)
                {
                    if (alerts != null && !alerts.Any(a => a.Id == alert.Id))
                    {
                        alert.IsNewAlert = true;
                    }
                    if (alerts != null && !alerts.Any(a => a.RemindMeType > -1 && a.Id == alert.Id))
                    {
                        if (alert.Type == "Critical")
                        {
                            softwareUpdateAlerts = alert;
                            break;
                        }
                        else if (softwareUpdateAlerts == null)
                        {
                            softwareUpdateAlerts = alert;
                        }
                    }
                }
            }
            return softwareUpdateAlerts;
        }

        [Obsolete]
        public static Dictionary<string, string> GetTVSUInformation()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            try
            {

                DateTime dt;
                // An empty path means tvsu.exe has no App Paths entry, which counts as not
                // installed just like a missing settings key.
                string mostUpToDateSystemUpdateAppFilePath = SoftwareUpdateBusiness.PathTVSU();
                const string mostUpToDateRegistryPath = @"Software\Evritra\System Update\";
                const string mostUpToDateRegistryPathWOW = @"SOFTWARE\Wow6432Node\Evritra\System Update";
                // The native key is tried first; the Wow6432Node path is opened only when the
                // first lookup returns null.
                using (RegistryKey key = (RegistryClass.GetRegistry(mostUpToDateRegistryPath) ?? RegistryClass.GetRegistry(mostUpToDateRegistryPathWOW)))
                {
                    if (string.IsNullOrEmpty(mostUpToDateSystemUpdateAppFilePath) || key == null)
                    {
                        dictionary.Add("tvsuInstalled", "false");
                        dictionary.Add("tvsuDtLastUpdate", string.Empty);
                        dictionary.Add("tvsuApp", "");
                        return dictionary;
                    }
                    else
                    {
                        dictionary.Add("tvsuInstalled", "true");
                        if (!string.IsNullOrEmpty(Util.GetValue(key.GetValue("LastCheckForUpdatesDateTime"))))
                        {
                            // Convert.ToDateTime parses with the current culture; text it cannot
                            // read throws into the catch, which returns the dictionary with an
                            // ERRO entry.
                            dt = Convert.ToDateTime(Util.GetValue(key.GetValue("LastCheckForUpdatesDateTime")));
                            dictionary.Add("tvsuDtLastUpdate", Util.GetFormattedDate(dt));
                        }
                        else
                        {
                            dictionary.Add("tvsuDtLastUpdate", "");
                        }
                    }
                }

                // Reached only on the installed path; the other branch returned early with its own
                // empty tvsuApp, so the key is never added twice.
                dictionary.Add("tvsuApp", mostUpToDateSystemUpdateAppFilePath);

            }
            catch (Exception ex)
            {
                Exception ex1 = ex;
                // Entries added before the failure stay in the dictionary alongside the ERRO
                // message and stack trace.
                dictionary.Add("ERRO", ex1.Message + " - " + ex1.StackTrace);
                return dictionary;
            }
            return dictionary;
        }

        private void SetReturnCode(SoftwareUpdatesInfo info)
        {
            // Calls the base implementation explicitly, so the override below that returns false
            // does not decide this bit.
            if (!base.IsValid())
            {
                info.ReturnCode |= SoftwareUpdatesInfo.SoftwareUpdatesCodeEnum.DISABLED_BY_ADMINISTRATOR;
            }
            info.ReturnCode &= (SoftwareUpdatesInfo.SoftwareUpdatesCodeEnum)UtilsEnum.LORRILIA_API_REVERSE_INVALID; // Clear the first bit (sign)
        }

        /// <summary>
        /// Order matters: GetWindowsUpdateInformation creates the entity, GetTVSUInformation fills
        /// the same object, and GetAlert reads fields from both. Any exception goes to ErrorHandler
        /// and the method returns whatever result held then, null if the first call failed, without
        /// SetReturnCode having run.
        /// </summary>
        public override SoftwareUpdatesInfo GetInformation()
        {
            SoftwareUpdatesInfo result = null;
            try
            {
                result = bs.GetWindowsUpdateInformation();
                result = bs.GetTVSUInformation(result);
                result.Alerts = this.GetAlert(result);
                if (result.Alerts != null)
                {
                    var alert = StaticFields.AlertsXML; 
                    if (alert!= null)
                    {
                        foreach (Alert a in result.Alerts)
                        {
                            // Ids are compared with StringHelper.Equals; an alert already listed
                            // in AlertsXML keeps its current IsNewAlert value.
                            if (!alert.Any(a_ => StringHelper.Equals(a_.Id, a.Id)))
                            {
                                a.IsNewAlert = true;
                            }
                        }
                    }
                }
                SetReturnCode(result);
            }
            catch (Exception ex)
            {
                ErrorHandler.getInstance().Handle(ex);

            }
            return result;

        }

        public override bool IsValid()
        {
            return false;
        }

        /// <summary>
        /// Builds at most one Windows Update alert and one tvsu alert, each reusing a single Alert
        /// object whose Description and Type depend on the age of the last update. No recorded
        /// update is Critical, 30 to 60 days inclusive is NonCritical, over 60 is Critical, and
        /// under 30 adds nothing. Returns null instead of an empty list.
        /// </summary>
        private List<Alert> GetAlert(SoftwareUpdatesInfo result)
        {
            List<Alert> ListaAlertas = new List<Alert>();
            Alert windowsUpdateAlert = null;
            Alert tvsuAlert = null;

            CultureInfo culture = new CultureInfo(DEFAULT_CULTURE_INFO);



            if (result != null)
            {
                windowsUpdateAlert = new Alert();
                windowsUpdateAlert.Id = "SoftwareUpdatePerformance_WU";
                windowsUpdateAlert.Title = "SoftwareUpdateAlertTitle_WU";
                windowsUpdateAlert.Category = "SoftwareUpdatePerformance";
                windowsUpdateAlert.Module = "latestUpdatesScreen"; ;
                windowsUpdateAlert.Menu = "system";
                windowsUpdateAlert.ImgToken = "softwareUpdateAlert";
                windowsUpdateAlert.TargetPipe = null;
                windowsUpdateAlert.Ignored = false;
                windowsUpdateAlert.Visible = true;

                if (string.IsNullOrEmpty(result.winDtLastUpdate))
                {
                    windowsUpdateAlert.Description = ALERT_WU_NEVER_UPDATED;
                    windowsUpdateAlert.Type = "Critical";

                    ListaAlertas.Add(windowsUpdateAlert);
                }
                else
                {
                    // The text must match MM/dd/yyyy HH:mm:ss or ParseExact throws into
                    // GetInformation's catch. AssumeUniversal reads it as UTC and returns it
                    // converted to local time before the subtraction; a value 45 days back gives
                    // ALERT_WU_30.
                    var winUpdateDate = DateTime.ParseExact(result.winDtLastUpdate, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
                    var difference = DateTime.Now - winUpdateDate;

                    if (difference.TotalDays >= 30 && difference.TotalDays <= 60)
                    {
                        windowsUpdateAlert.Description = ALERT_WU_30;
                        windowsUpdateAlert.Type = "NonCritical";
                        ListaAlertas.Add(windowsUpdateAlert);
                    }
                    else if (difference.TotalDays > 60)
                    {
                        windowsUpdateAlert.Description = ALERT_WU_60;
                        windowsUpdateAlert.Type = "Critical";
                        ListaAlertas.Add(windowsUpdateAlert);
                    }

                }


                // Runs before any tvsu alert is added, so it only checks for a Windows Update date
                // alert. With a recent update and an AUOptions value other than 4, including the 0
                // set when the value is missing, the alert reports automatic updates as disabled.
                if (ListaAlertas.Count == 0 && result.winIDStatus != "4")
                {
                    windowsUpdateAlert.Description = ALERT_WU_AUTOMATIC_UPDATE_DISABLED;
                    windowsUpdateAlert.Type = "NonCritical";
                    ListaAlertas.Add(windowsUpdateAlert);
                }


                // tvsu alerts are built only when IsIdea() returns false.
                if (!IsIdea())
                {

                    tvsuAlert = new Alert();
                    tvsuAlert.Id = "SoftwareUpdatePerformance_TVSU";
                    tvsuAlert.Title = "SoftwareUpdateAlertTitle_TVSU";
                    tvsuAlert.Category = "SoftwareUpdatePerformance";
                    tvsuAlert.Module = "latestUpdatesScreen"; ;
                    tvsuAlert.Menu = "system";
                    tvsuAlert.ImgToken = "softwareUpdateAlert";
                    tvsuAlert.TargetPipe = null;
                    tvsuAlert.Ignored = false;
                    tvsuAlert.Visible = true;

                    // The data layer writes the literal text false when the tvsu path or settings
                    // key is missing.
                    if (StringHelper.Equals(result.tvsuInstalled, "false"))
                    {
                        tvsuAlert.Description = ALERT_TVSU_NOT_INSTALLED;
                        tvsuAlert.Type = "NonCritical";
                        ListaAlertas.Add(tvsuAlert);
                    }
                    else if (string.IsNullOrEmpty(result.tvsuDtLastUpdate))
                    {
                        tvsuAlert.Description = ALERT_TVSU_NEVER_UPDATED;
                        tvsuAlert.Type = "Critical";

                        ListaAlertas.Add(tvsuAlert);
                    }
                    else
                    {
                        var tvsuDate = DateTime.ParseExact(result.tvsuDtLastUpdate, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
                        var difference = DateTime.Now - tvsuDate;




                        if (difference.TotalDays >= 30 && difference.TotalDays <= 60)
                        {
                            tvsuAlert.Description = ALERT_TVSU_30;
                            tvsuAlert.Type = "NonCritical";
                            ListaAlertas.Add(tvsuAlert);
                        }
                        else if (difference.TotalDays > 60)
                        {
                            tvsuAlert.Description = ALERT_TVSU_60;
                            tvsuAlert.Type = "Critical";
                            ListaAlertas.Add(tvsuAlert);
                        }

                    }
                }

            }


            return ListaAlertas.Count == 0 ? null : ListaAlertas;
        }


        /// <summary>
        /// Reads the Path value of the tvsu.exe App Paths key, falling back to the Wow6432Node key
        /// only when the native key is absent; returns an empty string when neither key exists.
        /// </summary>
        [Obsolete]
        public static string PathTVSU()
        {
            string s = "";
            using (RegistryKey key = RegistryClass.GetRegistry(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\tvsu.exe\"))
            {
                if (key != null)
                {
                    s = Util.GetValue(key.GetValue("Path").ToString());
                }
                else
                {
                    using (RegistryKey k = RegistryClass.GetRegistry(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\App Paths\tvsu.exe\"))
                    {
                        if (k != null)
                        {
                            s = Util.GetValue(k.GetValue("Path").ToString());
                        }
                    }
                }
            }

            if (s != null)
            {
                return s;
            }
            return string.Empty;
        }

    }
}
