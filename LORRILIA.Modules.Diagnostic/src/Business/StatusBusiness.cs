/*
 * Business layer for screen status entries. Nearly every public method passes straight through to
 * an IStatusData. The default constructor sets that to a new StatusData, and the other constructor
 * hands the given one to the base class. The only logic of its own maps a business class type to
 * the id of its screen and removes the matching entry from a list. A caller can therefore drop a
 * module's status by passing the module's business type instead of its screen id.
 */
using System;
using System.Collections.Generic;

using LORRILIA.Modules.Diagnostic.Entity;
using LORRILIA.Core.Helper;
using System.Security;

namespace LORRILIA.Modules.Diagnostic.Business
{
    internal class StatusBusiness : Business<List<StatusInfo>, IStatusData>
    {
        /// <summary>
        /// Sets the inherited data field directly to a concrete StatusData rather than going
        /// through the base constructor.
        /// </summary>
        public StatusBusiness()
        {
            data = new StatusData();
        }

        public StatusBusiness(IStatusData data)
            : base(data)
        { }

        public void ReplaceXMLInMemoryWithNewStatusList(List<StatusInfo> list)
        {
            data.ReplaceXMLInMemoryWithNewStatusList(list);
        }

        public override List<StatusInfo> GetInformation()
        {
            return data.GetInformation();
        }

        public List<StatusInfo> GetNewStatus()
        {
            return data.NewStatusList();
        }

        public StatusInfo GetStatusValue(string id)
        {
            return data.GetStatusValue(id);
        }

        public void SetStatusValue(StatusInfo status)
        {
            data.SetStatusValue(status);
        }

        public void SaveStatusInfo(List<StatusInfo> listStatus)
        {
            data.SaveStatusInfo(listStatus);
        }

        public string TranslateFromId(string id)
        {
            return data.TranslateFromId(id);
        }

        public void Delete()
        {
            data.Delete();
        }

        public void UpdateXMLInMemory(StatusInfo status)
        {
            data.UpdateXMLInMemory(status);
        }

        public void DumpXMLInMemoryToFile()
        {
            data.DumpXMLInMemoryToFile();
        }

        /// <summary>
        /// Removes at most one entry: the first whose Id equals the screen label for businessType
        /// under StringHelper.Equals. Null entries and entries with an empty Id are skipped.
        /// Returns false when the type has no label or no entry matches. Example: for
        /// typeof(BackupBusiness) and a list with ids "batteryScreen" and "backupScreen", index 1
        /// is removed and true is returned. statusList must not be null whenever the type has a
        /// label.
        /// </summary>
        public bool RemoveStatusByBusiness(IList<StatusInfo> statusList, Type businessType)
        {
            bool removed = false;
            string label = GetAlertLabelByBusinessType(businessType);

            // A type with no mapping gives an empty label, so the list is left untouched and the
            // list argument is never read.
            if (!string.IsNullOrEmpty(label))
            {
                for (int i = 0; i < statusList.Count; i++)
                {
                    StatusInfo status = statusList[i];

                    if (status != null && !string.IsNullOrEmpty(status.Id) && StringHelper.Equals(status.Id, label))
                    {
                        // Breaking right after RemoveAt keeps the loop from reading the shifted
                        // indexes. Any later entries with the same id stay in the list.
                        statusList.RemoveAt(i);
                        removed = true;
                        break;
                    }
                }
            }

            return removed;
        }

        /// <summary>
        /// Matches by exact type equality against ten business types. Any other type, including a
        /// subclass of one of them, yields string.Empty.
        /// </summary>
        private string GetAlertLabelByBusinessType(Type businessType)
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
            else if (businessType == typeof(BackupBusiness))
            {
                label = "backupScreen";
            }
            else if (businessType == typeof(SoftwareUpdateBusiness))
            {
                label = "latestUpdatesScreen";
            }
            else if (businessType == typeof(DiagBusiness))
            {
                label = "hardwareCheckScreen";
            }
            else if (businessType == typeof(DeviceManagerBusiness))
            {
                label = "deviceManagerScreen";
            }
            else if (businessType == typeof(WarrantyBusiness))
            {
                label = "warrantyScreen";
            }
            else if (businessType == typeof(PredictiveMonitorBusiness))
            {
                label = "predictiveScreen";
            }

            return label;
        }
    }
}
