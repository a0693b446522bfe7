using System;
using System.Collections.Generic;
using System.Linq;
using LORRILIA.Core.Alerts;
using LORRILIA.Core.Helper;
using LORRILIA.Core;
using LORRILIA.Modules.Diagnostic.Entity;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal class DeviceManagerBusiness : Business<List<DeviceManagerInfo>, IDeviceManagerData>
    {
        /// <summary>
        /// Description token of the Device Manager alert.
        /// </summary>
        private const string ALERT = "DeviceManagerAlertProblem";

        #region Entry Points
        /// <summary>
        /// Constructor.
        /// </summary>
        public DeviceManagerBusiness()
        {
           this.data = new DeviceManagerData();
        }

        public DeviceManagerBusiness(IDeviceManagerData dmData) : base(dmData)
        {
        }
        #endregion

        /// <summary>
        /// Verify if the pre-requisites is valid
        /// </summary>
        /// <returns> True if the pre-requisites is valid; otherwise, false.</returns>
        public override bool IsValid()
        {
            return false;
        }
        /// <summary>
        /// Geta flag of this monitor.
        /// </summary>
        /// <returns>The flag.</returns>
        public override CustomFlags GetFlag()
        {
            return CustomFlags.Checkup_ShowDeviceManager;
        }

        /// <summary>
        /// Gets the main alert for Device Manager.
        /// </summary>
        /// <returns> An alert if the device is found on Device Manager with an ERROR; otherwise null.</returns>
        public override Alert GetMainAlert(List<Alert> alerts, List<DeviceManagerInfo> result)
        {
            Alert alert = null;

            if ((result != null) && (result.Count > 0) && (result[0].Alert != null))
            {
                if (!alerts.Any(a => (a.Id == result[0].Alert.Id)))
                {
                    // New Alert, flagged for notification
                    result[0].Alert.IsNewAlert = true;
                }

                // After Remind me started, this completely removes alert from the GUI until
                // defined remind me time is passed
                if (!alerts.Any(a => (a.RemindMeType > -1) && (a.Id == result[0].Alert.Id)))
                {
                    alert = result[0].Alert;
                }                
            }
            return alert;
        }

        /// <summary>
        /// Gets Device Manager information.
        /// </summary>
        /// <returns> A list of itens on Device Manager with ERROR.</returns>
        public override List<DeviceManagerInfo> GetInformation()
        {
            List<DeviceManagerInfo> deviceManagers = ErrorHandler.getInstance().TryExecute(data.GetDeviceManager, new List<DeviceManagerInfo>());

            foreach (DeviceManagerInfo device in deviceManagers)
            {
                GetAlert(device);
            }

            this.GetReturnCode(deviceManagers);

            return deviceManagers;
        }

        /// <summary>
        /// Set the code of device alert.
        /// </summary>
        /// <param name="list">List of selected devices in error.</param>
        private void GetReturnCode(List<DeviceManagerInfo> list)
        {
            foreach (DeviceManagerInfo device in list)
            {
                if (String.IsNullOrEmpty(device.DeviceId))
                    device.ReturnCode |= DeviceManagerInfo.DeviceManagerReturnCode.UNABLE_TO_READ_DEVICE_ID;
                if (String.IsNullOrEmpty(device.Name))
                    device.ReturnCode |= DeviceManagerInfo.DeviceManagerReturnCode.UNABLE_TO_READ_DEVICE_NAME;
                if (String.IsNullOrEmpty(device.Status))
                    device.ReturnCode |= DeviceManagerInfo.DeviceManagerReturnCode.UNABLE_TO_READ_DEVICE_STATUS;
                if (!base.IsValid())
                    device.ReturnCode |= DeviceManagerInfo.DeviceManagerReturnCode.DISABLED_BY_ADMINISTRATOR;

                //Remove the ready alert
                device.ReturnCode &= ~DeviceManagerInfo.DeviceManagerReturnCode.INVALID;
            }
        }
        /// <summary>
        /// Sets the system tray alert of a device.
        /// </summary>
        /// <param name="deviceManager">Device on Device Manager with ERROR.</param>
        private void GetAlert(DeviceManagerInfo deviceManager)
        {
            Alert alert = new Alert();
            
            alert = new Alert();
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
