/*
 * Forwards each status operation to an IStatusData store and adds one rule of its own: removing
 * from a caller's list the status entry that belongs to a given business type. The parameterless
 * constructor wires in StatusData, which loads the status XML file, or creates it, as soon as it
 * is built; the other constructor hands the given store to the base class.
 * GetAlertLabelByBusinessType turns a business type into an item id, and RemoveStatusByBusiness
 * matches that id against StatusInfo.Id.
 */
using LORRILIA.Modules.SystemInformation.Entity;
using LORRILIA.Modules.SystemInformation.Data;
using LORRILIA.Core.Helper;
using System.Collections.Generic;

namespace LORRILIA.Modules.SystemInformation.Business
{
    internal class StatusBusiness
        : Business<List<StatusInfo>, IStatusData>
    {
        /// <summary>
        /// Building StatusData here reads the status file at once, and writes a default one when it
        /// cannot be loaded.
        /// </summary>
        public StatusBusiness()
        {
            bs = new StatusData();
        }

        public StatusBusiness(IStatusData data)
            : base(data)
        {
        }

        public void ReplaceXMLInMemoryWithNewStatusList(List<StatusInfo> list)
        {
            bs.ReplaceXMLInMemoryWithNewStatusList(list);
        }

        public override List<StatusInfo> GetInformation()
        {
            return bs.GetInformation();
        }

        public List<StatusInfo> GetNewStatus()
        {
            return bs.NewStatusList();
        }

        public StatusInfo GetStatusValue(string id)
        {
            return bs.GetStatusValue(id);
        }

        public void SetStatusValue(StatusInfo status)
        {
            bs.SetStatusValue(status);
        }

        public void SaveStatusInfo(List<StatusInfo> listStatus)
        {
            bs.SaveStatusInfo(listStatus);
        }

        public string TranslateFromId(string id)
        {
            return bs.TranslateFromId(id);
        }

        public void Delete()
        {
            bs.Delete();
        }

        public void UpdateXMLInMemory(StatusInfo status)
        {
            bs.UpdateXMLInMemory(status);
        }

        public void DumpXMLInMemoryToFile()
        {
            bs.DumpXMLInMemoryToFile();
        }

        /// <summary>
        /// Removes at most one entry, the first whose Id equals the id mapped from businessType,
        /// and skips null entries and empty ids. It returns false and leaves the list as it was
        /// when the type has no mapping or nothing matches. Example: typeof(MemoryMonitorBusiness)
        /// maps to "memoryScreen", so in [hardDriveScreen, memoryScreen] index 1 is removed and
        /// true is returned.
        /// </summary>
        public bool RemoveStatusByBusiness(IList<StatusInfo> statusList, System.Type businessType)
        {
            bool found = false;
            string label = GetAlertLabelByBusinessType(businessType);
            if (!string.IsNullOrEmpty(label))
            {
                for (int i = 0; i < statusList.Count; i++)
                {
                    StatusInfo status = statusList[i];
                    if (status != null && !string.IsNullOrEmpty(status.Id) && StringHelper.Equals(status.Id, label))
                    {
                        statusList.RemoveAt(i);
                        found = true;
                        // Leaving right after RemoveAt means the loop never goes on with the
                        // indices that the removal shifted down.
                        break;
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Maps seven business types to the item ids used in the status XML. Any other type, null
        /// included, gives an empty string, which RemoveStatusByBusiness treats as nothing to
        /// remove.
        /// </summary>
        private string GetAlertLabelByBusinessType(System.Type businessType)
        {
            string label = string.Empty;
            if (businessType == typeof(BatteryMonitorBusiness))
            {
                label = "batteryScreen";
            }
            else if (businessType == typeof(ProductRegistrationBusiness))
            {
                label = "productRegistrationScreen";
            }
            else if (businessType == typeof(StorageDeviceMonitorBusiness))
            {
                label = "hardDriveScreen";
            }
            else if (businessType == typeof(MemoryMonitorBusiness))
            {
                label = "memoryScreen";
            }
            else if (businessType == typeof(SoftwareUpdateBusiness))
            {
                label = "latestUpdatesScreen";
            }
            else if (businessType == typeof(DeviceManagerBusiness))
            {
                label = "deviceManagerScreen";
            }
            else if (businessType == typeof(WarrantyBusiness))
            {
                label = "warrantyScreen";
            }
            return label;
        }
    }
}
