using System.Diagnostics;
using System.Windows;
using LORRILIA.Core;
using LORRILIA.Modules.SystemInformation.Aspect;
using LORRILIA.Modules.SystemInformation.Entity;
using LORRILIA.Modules.SystemInformation.Entity.Attribute;
using LORRILIA.Modules.SystemInformation.DataInterface;
using UserSettingsInfo = LORRILIA.Core.Security.UserSettingsInfo;

namespace LORRILIA.Modules.SystemInformation.Business
{
    /// <summary>
    /// This business represents the business logic of custom settings.
    /// </summary>
    [LogAspect]
    [CanExecute]
    internal class UserSettingsBusiness : Business<UserSettingsInfo, IUserSettingsData>
    {
        /**
         * This is the default constructure, user settings business class, it creates the
         * data access object. 
         */
        public UserSettingsBusiness()
        {
            bs = new UserSettingsData();
        }

        public UserSettingsBusiness(IUserSettingsData data)
        {
            bs = data;
        }

        /// <summary>
        /// this api is to get this user settings models
        /// we call on iApi to get information  and set this results to corresponding model
        /// return this model
        /// </summary>
        /// <returns></returns>
        [CanExecute]
        override public UserSettingsInfo GetInformation()
        {
            UserSettingsInfo settings = new UserSettingsInfo();
            settings.DPI = ErrorHandler.getInstance().TryExecute<float>(() => bs.GetDPI(), 96f);
            settings.HighContrast = ErrorHandler.getInstance().TryExecute<bool>(() => bs.GetHighContrastConfig(), false);
            settings.Location = GetMachineCurrentLocation().ToString();
            settings.IsAdministrator = ErrorHandler.getInstance().TryExecute(() => bs.IsUserAdministrator(), false);
            settings.UserSession = (uint)System.Diagnostics.Process.GetCurrentProcess().SessionId;
            settings.IsActiveSession = Util.GetCurrentUserSessionID() == settings.UserSession;
            return settings;
        }

        /*
         * Get the settings data
         */
        private LocationEnum GetMachineCurrentLocation()
        {
            int location = bs.GetMachineCurrentLocation();
            if (System.Enum.IsDefined(typeof(LocationEnum), location))
            {
                return (LocationEnum)System.Enum.Parse(typeof(LocationEnum), location.ToString());
            }
            else
            {
                return LocationEnum.unknown;
            }
        }
    }
}
