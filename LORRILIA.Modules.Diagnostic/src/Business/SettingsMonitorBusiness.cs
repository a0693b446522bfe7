#region Usings Directives

using System;
using System.IO;
using System.Reflection;
using System.Xml;
using LORRILIA.Core;
using LORRILIA.Core.Helper;
using LORRILIA.Core.Scheduler;
using LORRILIA.Modules.Diagnostic.DataInterface;
using LORRILIA.Modules.Diagnostic.Entity;

#endregion

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal class SettingsMonitorBusiness : MonitorBusiness<SettingsInfo>
    {
        #region Declarations

        private const string LORRILIA_NOTIFY_EXE = "LORRILIANotify.exe";
        private const string HIDE = " /hide";
        private ISettingsData settingsData;

        #endregion

        #region Constructors

        public SettingsMonitorBusiness(IDataFactory dataFactory)
            : base(dataFactory)
        {
            settingsData = dataFactory.GetSettingsData();
        }

        #endregion

        #region Private Variables

        private static object settingsLock = new object();

        #endregion

        #region Public Functions

        protected override object GetMyLock()
        {
            return settingsLock;
        }

        protected override SettingsInfo GetInfo()
        {
            SettingsInfo settings = new SettingsInfo();

            settings.lorriliaNotifyVisible = ErrorHandler.getInstance().TryExecute(() =>
            {
                return settingsData.VerifyLORRILIANotifyStatus();
            }, true);

            XmlDocument xml = settingsData.GetSettingsXml();
            PropertyInfo[] props = typeof(SettingsInfo).GetProperties();
            string tempValue = "";

            //iterate in all properties of object settings
            //try determing the value of the property by the xml document
            //and set the value in the property
            foreach (PropertyInfo info in props)
            {
                if (!StringHelper.Equals(info.Name, "lorriliaNotifyVisible")) //this value is not stored at xml
                {
                    try
                    {
                        if (info.PropertyType.Equals((typeof(bool))))
                        {
                            tempValue = GetSettingsValue(xml, info.Name);
                            if (Convert.ToInt32(tempValue).Equals(1))
                                info.SetValue(settings, true, null);
                            else
                                info.SetValue(settings, false, null);
                        }
                        else if (info.PropertyType.Equals((typeof(int))))
                        {
                            info.SetValue(settings, Int32.Parse(GetSettingsValue(xml, info.Name)), null);
                        }
                        else
                        {
                            info.SetValue(settings, GetSettingsValue(xml, info.Name), null);
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.getInstance().error("Error accessing property ", info.Name, ex);
                        info.SetValue(settings, null, null);
                    }
                }
            }
            return settings;
        }

        /// <summary>
        /// Gets the Settings value searching by key in the Settings document.
        /// </summary>
        /// <param name="xml"> settings.xml document, must not be null.</param>
        /// <param name="key"> must not be null or empty string.</param>
        /// <returns></returns>
        private string GetSettingsValue(XmlDocument xml, string key)
        {
            XmlElement element = xml["config"][key];
            if (element != null)
            {
                return xml["config"][key].InnerText;
            }

            return null;
        }

		/// <summary>
		/// Sets a settings value to a new one.
		/// </summary>
		/// <param name="key">Key in xml file</param>
		/// <param name="value">Value to set</param>
		public void SetSettingsValue(string key, string value)
		{
			settingsData.SetSettingsValue ( key, value );
            ResetCache();
		}

		/// <summary>
		/// Function that decides if LORRILIANotify is visible or no.
		/// </summary>
		/// <param name="visibility">True if it must be visible, false otherwise.</param>
		public void ChangeLORRILIANotifyVisibility(bool visibility)
		{
            settingsData.SetTrayIconVisibility(visibility);
			string notify = Path.Combine(LORRILIA.Core.Util.LORRILIARootPath, LORRILIA_NOTIFY_EXE);
			if (File.Exists(notify))
			{
				//Hides the icon
				if (!visibility)
				{
					Logger.getInstance().info("Calling LORRILIANotify.exe with argument: ", HIDE);
					LORRILIA.Core.Util.RunApplication(notify, HIDE, true);
				}
				else
				{
					Task.RunTask(Task.TASK_LORRILIA_NOTIFY);
				}
			}
			else
			{
				Logger.getInstance().warn("Path to LORRILIANotify not found: ", notify);
			}
		}
        #endregion
    }
}
