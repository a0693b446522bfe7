/*
 * Reports Plug and Play devices in an error state and attaches the same non-critical alert to each
 * of them. GetInformation reads the list through the data object in the base class field bs, gives
 * every entry an alert with GetAlert, then sets each entry's ReturnCode flags in GetReturnCode.
 * GetMainAlert takes such a list and decides, from its first entry only, whether that alert is new
 * and whether it is the one to show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LORRILIA.Core;
using LORRILIA.Core.Alerts;
using LORRILIA.Modules.SystemInformation.Entity;
using LORRILIA.Modules.SystemInformation.DataInterface;

namespace LORRILIA.Modules.SystemInformation.Business
{
    class DeviceManagerBusiness : Business<List<DeviceManagerInfo>, IDeviceManagerData>
    {
        private const string ALERT = "DeviceManagerAlertProblem";

        /// <summary>
        /// Without an injected data object, the WMI-backed DeviceManagerData is used.
        /// </summary>
        public DeviceManagerBusiness()
        {
            this.bs = new DeviceManagerData();
        }

        public DeviceManagerBusiness(IDeviceManagerData dmData)
            : base(dmData)
        { }

        public override bool IsValid()
        {
            return false;
        }

        public override Enumeration.CustomFlagsEnum GetFlag()
        {
            return Enumeration.CustomFlagsEnum.Checkup_ShowDeviceManager;
        }

        /// <summary>
        /// Only result[0] is inspected: its alert is marked new when no entry in alerts shares its
        /// Id, and it is returned unless an entry with that Id has RemindMeType above -1. A null or
        /// empty result, or a first entry without an alert, yields null.
        /// </summary>
        public override Alert GetMainAlert(List<Alert> alerts, List<DeviceManagerInfo> result)
        {
            Alert mainAlert = null;
            if (result != null && result.Count > 0 && result[0].Alert != null)
            {
                if (!alerts.Any(a => a.Id == result[0].Alert.Id))
                    result[0].Alert.IsNewAlert = true;

                if (!alerts.Any(a => (a.RemindMeType > -1) && (a.Id == result[0].Alert.Id)))
                    mainAlert = result[0].Alert;
            }

            return mainAlert;
        }

        public override List<DeviceManagerInfo> GetInformation()
        {
            List<DeviceManagerInfo> dmInfo = ErrorHandler.getInstance().TryExecute(this.bs.GetDeviceManager, new List<DeviceManagerInfo>());
            foreach (DeviceManagerInfo dm in dmInfo)
            {
                this.GetAlert(dm);
            }
            this.GetReturnCode(dmInfo);
            return dmInfo;
        }

        private void GetReturnCode(List<DeviceManagerInfo> list)
        {
            // Flags are ORed onto whatever bits ReturnCode already holds; an entry with an empty
            // DeviceId and an empty Name gets UNABLE_TO_READ_DEVICE_ID |
            // UNABLE_TO_READ_DEVICE_NAME.
            foreach (DeviceManagerInfo listDevice in list)
            {
                if (String.IsNullOrEmpty(listDevice.DeviceId))
                {
                    listDevice.ReturnCode |= DeviceManagerInfo.DeviceManagerReturnCode.UNABLE_TO_READ_DEVICE_ID;
                }

                if (String.IsNullOrEmpty(listDevice.Name))
                {
                    listDevice.ReturnCode |= DeviceManagerInfo.DeviceManagerReturnCode.UNABLE_TO_READ_DEVICE_NAME;
                }

                if (String.IsNullOrEmpty(listDevice.Status))
                {
                    listDevice.ReturnCode |= DeviceManagerInfo.DeviceManagerReturnCode.UNABLE_TO_READ_DEVICE_STATUS;
                }

                // This calls the base class IsValid, not the override above, which always returns
                // false.
                if (!base.IsValid())
                {
                    listDevice.ReturnCode |= DeviceManagerInfo.DeviceManagerReturnCode.DISABLED_BY_ADMINISTRATOR;
                }

                // The AND clears every ReturnCode bit that the constant does not have set,
                // including flags just added.
                listDevice.ReturnCode &= (DeviceManagerInfo.DeviceManagerReturnCode)UtilsEnum.LORRILIA_API_REVERSE_INVALID;
            }
        }

        private void GetAlert(DeviceManagerInfo deviceManager)
        {
            Alert alert = new Alert();
            alert = new Alert();
            // GetMainAlert compares this fixed Id with existing alerts, so every device maps to
            // the same alert identity.
            alert.Id = "DeviceManager";
            alert.Title = "DeviceManagerAlert";
            alert.Category = "DeviceManager";
            alert.Module = "deviceManagerScreen";
            alert.Menu = "checkup";
            alert.ImgToken = "deviceManagerAlert";
            alert.TargetPipe = null;
            alert.Ignored = false;
            alert.Visible = true;
            alert.Type = "NonCritical";
            alert.Description = DeviceManagerBusiness.ALERT;
            deviceManager.Alert = alert;
        }
    }
}
