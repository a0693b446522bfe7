/*
 * Works out whether this machine may show the predictive storage screen, can run the command-line
 * tool to refresh predictive data, and turns its logs into device entries with alerts and
 * failed-attribute text. GetInfo drives the whole sequence. It first calls
 * CheckPredictiveDisplayRules, then either applies the debug override or calls
 * UpdatePredictiveInformation, then parses the two logs, and ends with GetReturnCode. The display
 * decision is cached in a nullable field and also persisted through the settings business.
 * GetMyLock hands the base class one static lock shared by every instance of this type.
 */
using LORRILIA.Core;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Modules.Diagnostic.DataInterface;
using LORRILIA.Modules.Diagnostic.Entity;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace LORRILIA.Modules.Diagnostic.Business
{
	internal class PredictiveMonitorBusiness : MonitorAlertBusiness<PredictiveInfo>
	{
		/// <summary>
		/// Null means not yet known. The first read of ShowPredictiveScreen fills it from
		/// GetInformation(true), and after that reads return the value cached here or assigned by
		/// GetInfo.
		/// </summary>
		private bool? show = default(bool?);

		private IPredictiveData predictiveData;

		private static object predictiveLock = new object();

		private bool ShowPredictiveScreen
		{
			get
			{
				if (!show.HasValue)
				{
					show = GetInformation(true).ShowPredictiveScreen;
				}
				return show.Value;
			}
			set
			{
				show = value;
			}
		}

		public PredictiveMonitorBusiness(IDataFactory dataFactory)
			: base(dataFactory)
		{
			predictiveData = dataFactory.GetPredictiveData();
		}

		protected override object GetMyLock()
		{
			return predictiveLock;
		}

		/// <summary>
		/// Walks the devices in order and marks a device alert as new when no entry in alerts has
		/// its Id. It returns the first device alert that has no matching entry with RemindMeType
		/// above -1. Marking stops at that break, so later devices stay unmarked. The result is
		/// null when Devices is null, alerts is null, or no device qualifies.
		/// </summary>
		public override Alert GetMainAlert(List<Alert> alerts, PredictiveInfo result)
		{
			Alert mainAlert = null;
			using (List<PredictiveDeviceInfo>.Enumerator enumerator = (result.Devices ?? new List<PredictiveDeviceInfo>()).GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					PredictiveDeviceInfo current = enumerator.Current;
					if (current == null || current.Alert == null || alerts == null)
					{
						continue;
					}
					if (!alerts.Any((Alert a) => StringHelper.Equals(a.Id, current.Alert.Id)))
					{
						current.Alert.IsNewAlert = true;
					}
					if (!alerts.Any((Alert a) => a.RemindMeType > -1 && StringHelper.Equals(a.Id, current.Alert.Id)))
					{
						mainAlert = current.Alert;
						break;
					}
				}
				return mainAlert;
			}
		}

		/// <summary>
		/// This override always returns false. The checks inside this class call base.IsValid()
		/// directly, so they do not use this result.
		/// </summary>
		public override bool IsValid()
		{
			return false;
		}

		public override CustomFlags GetFlag()
		{
			return CustomFlags.Checkup_ShowPredictiveMonitoring;
		}

		/// <summary>
		/// If the CLI process is running on the first pass, this sleeps 120000 ms and checks again
		/// once. If it is still running, the method returns false without launching. Once no
		/// process is found, attempt is set to 2 so the loop ends after this pass. The tool then
		/// runs only when the PredictiveMonitoring setting and base validity allow it, and only
		/// that launch returns true. waitForCLI selects RunApplicationReturnCode over
		/// RunApplication.
		/// </summary>
		public bool UpdatePredictiveInformation(bool waitForCLI)
		{
			bool result = false;
			try
			{
				int attempt = 0;
				int waitTime = 120000;
				do
				{
					Process[] processesByName = Process.GetProcessesByName(DiagBusiness.GetCLIProcessName());
					if (processesByName == null || processesByName.Length == 0)
					{
						attempt = 2;
						SettingsInfo information = new SettingsMonitorBusiness(base.DataFactory).GetInformation();
						if (information.PredictiveMonitoring && base.IsValid())
						{
							if (waitForCLI)
							{
								Util.RunApplicationReturnCode(new DiagBusiness().GetCLIPath(), "-Mpredictive -Tsmarttool", true);
							}
							else
							{
								Util.RunApplication(new DiagBusiness().GetCLIPath(), "-Mpredictive -Tsmarttool", true);
							}
							result = true;
						}
					}
					else if (attempt == 0)
					{
						System.Threading.Thread.Sleep(waitTime);
					}
					attempt++;
				}
				while (attempt <= 1);
			}
			catch (Exception handle)
			{
				ErrorHandler.getInstance().Handle(handle);
			}
			return result;
		}

		public bool CheckPredictiveDisplayRules()
		{
			bool showPredictiveScreen = false;
			SettingsMonitorBusiness settingsMonitorBusiness = new SettingsMonitorBusiness(base.DataFactory);
			SettingsInfo information = settingsMonitorBusiness.GetInformation();
			// While the cache is resetting, no remote request is made and the stored setting is
			// returned.
			if (!CacheManager.Current.IsResetingCache)
			{
				DateTime? dateTime = Util.ConvertToDateDefaultCulture(information.PredictiveRequestDate);
				try
				{
					// The last request date is passed along. An HttpRequestException with status
					// 304 keeps the stored value, and 404 clears both settings.
					XmlDocument remoteProductList = predictiveData.GetRemoteProductList(dateTime);
					List<string> whiteList = new List<string>();
					List<string> blackList = new List<string>();
					// mtmList elements whose type is neither "white" nor "black" are skipped.
					foreach (XmlNode item in remoteProductList["predictive"]["storage"].GetElementsByTagName("mtmList"))
					{
						if (StringHelper.Equals(item.Attributes["type"].InnerText, "white"))
						{
							foreach (XmlNode childNode in item.ChildNodes)
							{
								whiteList.Add(childNode.InnerText);
							}
						}
						else
						{
							if (!StringHelper.Equals(item.Attributes["type"].InnerText, "black"))
							{
								continue;
							}
							foreach (XmlNode childNode in item.ChildNodes)
							{
								blackList.Add(childNode.InnerText);
							}
						}
					}
					FPSMBiosInfo fp = new FPSMBiosMonitorBusiness(base.DataFactory).GetInformation();
					// Each pattern becomes an anchored regex with * turned into .*. For example,
					// "20AB*" becomes "^20AB.*$" and matches MTM "20AB00". The screen is allowed
					// only if some white pattern matches and no black pattern does.
					showPredictiveScreen = whiteList.Any(delegate(string mtm)
					{
						return Regex.IsMatch(fp.MTM, "^" + mtm.Replace("*", ".*") + "$");
					});
					if (showPredictiveScreen)
					{
						showPredictiveScreen = !blackList.Any(delegate(string mtm)
						{
							return Regex.IsMatch(fp.MTM, "^" + mtm.Replace("*", ".*") + "$");
						});
					}
					// Persisting the result and the request time gives the next call a date to
					// send with its request.
					settingsMonitorBusiness.SetSettingsValue("ShowPredictiveScreen", showPredictiveScreen ? "1" : "0");
					settingsMonitorBusiness.SetSettingsValue("PredictiveRequestDate", Util.GetFormattedDate(DateTime.Now));
				}
				catch (HttpRequestException ex)
				{
					// Any status code other than 304 or 404 returns false and leaves the settings
					// untouched.
					switch (ex.StatusCode)
					{
					case 304:
						showPredictiveScreen = information.ShowPredictiveScreen;
						break;
					case 404:
						settingsMonitorBusiness.SetSettingsValue("ShowPredictiveScreen", "0");
						settingsMonitorBusiness.SetSettingsValue("PredictiveRequestDate", "");
						break;
					}
				}
				catch (Exception handle)
				{
					// For any other failure, the stored value is kept only if a last request date
					// exists and is at most 30 days old. For example, a date 10 days old keeps the
					// stored value, while a missing date or one 31 days old gives false.
					if (!dateTime.HasValue || (DateTime.Now - dateTime.Value).TotalDays > 30.0)
					{
						showPredictiveScreen = false;
					}
					else
					{
						showPredictiveScreen = information.ShowPredictiveScreen;
					}
					ErrorHandler.getInstance().Handle(handle);
				}
			}
			else
			{
				showPredictiveScreen = information.ShowPredictiveScreen;
			}
			return showPredictiveScreen;
		}

		protected override PredictiveInfo GetInfo()
		{
			PredictiveInfo predictiveInfo = new PredictiveInfo();
			// Updates both the cached property and the result object, so later reads of
			// ShowPredictiveScreen need no extra settings lookup.
			ShowPredictiveScreen = (predictiveInfo.ShowPredictiveScreen = CheckPredictiveDisplayRules());
			if (new SettingsMonitorBusiness(base.DataFactory).GetInformation().PredictiveMonitoring)
			{
				// Debug mode does not run the CLI and forces both UpdatedInfo and the screen flag
				// to true.
				if (new DebugMonitorBusiness(base.DataFactory).GetInformation().PredictiveDebugMode)
				{
					predictiveInfo.UpdatedInfo = true;
					ShowPredictiveScreen = (predictiveInfo.ShowPredictiveScreen = true);
				}
				else
				{
					predictiveInfo.UpdatedInfo = UpdatePredictiveInformation(true);
				}
				string predictiveLog = ErrorHandler.getInstance().TryExecute(() => predictiveData.ReadPredictiveLog());
				if (!string.IsNullOrEmpty(predictiveLog))
				{
					// A read or parse failure yields an empty list, which then counts as only
					// unsupported devices.
					predictiveInfo.Devices = ErrorHandler.getInstance().TryExecute(() => JsonHelper.FromJson<List<PredictiveDeviceInfo>>(predictiveLog), new List<PredictiveDeviceInfo>());
					// Set to true when the list is empty or every device has Status 2. This is
					// decided before the filter below removes every device whose Status is not 1.
					if (predictiveInfo.Devices.Count == 0 || predictiveInfo.Devices.All((PredictiveDeviceInfo x) => x.Status == 2))
					{
						predictiveInfo.OnlyUnsupportedDevices = true;
					}
					else
					{
						predictiveInfo.OnlyUnsupportedDevices = false;
					}
					predictiveInfo.Devices.RemoveAll((PredictiveDeviceInfo x) => x.Status != 1);
					string detailedPredictiveInfo = ErrorHandler.getInstance().TryExecute(() => predictiveData.ReadPredictiveDataLog());
					// If this log cannot be read or parsed, detailedInfos stays null, and devices
					// still get alerts but no FailedAttributes.
					List<StorageDetailedPredictiveInfo> detailedInfos = ErrorHandler.getInstance().TryExecute(() => JsonHelper.FromJson<List<StorageDetailedPredictiveInfo>>(detailedPredictiveInfo));
					foreach (PredictiveDeviceInfo device in predictiveInfo.Devices)
					{
						device.Alert = GetAlert(device);
						// The alert is flagged as new when the loaded AlertsXML has no alert with
						// the same Id.
						if (device.Alert != null && StaticFields.AlertsXML != null && !StaticFields.AlertsXML.Any((Alert a) => StringHelper.Equals(a.Id, device.Alert.Id)))
						{
							device.Alert.IsNewAlert = true;
						}
						if (detailedInfos == null)
						{
							continue;
						}
						StorageDetailedPredictiveInfo storageDetailedPredictiveInfo = detailedInfos.FirstOrDefault((StorageDetailedPredictiveInfo d) => StringHelper.Equals(d.UDI, device.UDI));
						if (storageDetailedPredictiveInfo != null)
						{
							// Devices are matched by UDI. Failed attributes are joined as
							// Attribute=Value/Threshold, for example "A=10/5,B=3/1".
							device.FailedAttributes = string.Join(",", (from a in storageDetailedPredictiveInfo.SmartAttributes
								where StringHelper.Equals(a.Status, "Failed")
								select $"{a.Attribute}={a.Value}/{a.Threshold}").ToArray());
						}
					}
				}
				else
				{
					predictiveInfo.Devices = new List<PredictiveDeviceInfo>();
					// Without a log, OnlyUnsupportedDevices is set only when the CLI run was
					// reported as updated.
					if (predictiveInfo.UpdatedInfo)
					{
						predictiveInfo.OnlyUnsupportedDevices = true;
					}
				}
			}
			GetReturnCode(predictiveInfo);
			return predictiveInfo;
		}

		/// <summary>
		/// Sets NOT_ALLOWED when the screen is not allowed and DISABLED_BY_ADMINISTRATOR when base
		/// validity fails. It then ANDs the code with the LORRILIA_API_REVERSE_INVALID mask, so
		/// only bits present in that mask remain.
		/// </summary>
		private void GetReturnCode(PredictiveInfo predictiveInfo)
		{
			if (!predictiveInfo.ShowPredictiveScreen)
			{
				predictiveInfo.ReturnCode |= PredictiveInfo.PredictiveInfoReturnCode.NOT_ALLOWED;
			}
			if (!base.IsValid())
			{
				predictiveInfo.ReturnCode |= PredictiveInfo.PredictiveInfoReturnCode.DISABLED_BY_ADMINISTRATOR;
			}
			predictiveInfo.ReturnCode &= (PredictiveInfo.PredictiveInfoReturnCode)UtilsEnum.LORRILIA_API_REVERSE_INVALID;
		}

		/// <summary>
		/// The alert Id is the device UDI, which is what GetMainAlert and the AlertsXML check
		/// compare against. RemindMeType -1 is the value GetMainAlert does not treat as a matching
		/// entry.
		/// </summary>
		public Alert GetAlert(PredictiveDeviceInfo predictiveDeviceInfo)
		{
			return new Alert
			{
				Id = predictiveDeviceInfo.UDI,
				Category = "PredictivePerformance",
				Module = "predictiveScreen",
				ImgToken = "predictiveAlert",
				Ignored = false,
				Visible = true,
				TargetPipe = null,
				Menu = "checkup",
				Title = "PredictiveMonitoringTitle",
				Description = "PredictiveMonitoringAlertDescription",
				Type = "NonCritical",
				RemindMeType = -1
			};
		}
	}
}
