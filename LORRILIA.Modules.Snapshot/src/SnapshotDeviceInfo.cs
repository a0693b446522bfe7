/*
 * Holds a device's named properties, each with a base value and a current value. SetPropertyValue
 * looks an entry up through GetPropertyByName and creates it on a miss, so a non-empty name keeps
 * one entry. ClearCurrentValues blanks only the current side.
 */
using System;
using System.Collections.Generic;
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.Snapshot
{
    public class SnapshotDeviceInfo
    {
        public String DeviceId { get; set; }
        public String DeviceTypeName { get; set; }
        public List<SnapshotPropertyInfo> Properties { get; set; }

        /// <summary>
        /// Scans the list in order and returns the first entry whose name matches under
        /// StringHelper.Equals. It returns null for a null or empty name, a null list, or no match.
        /// </summary>
        public SnapshotPropertyInfo GetPropertyByName(String propertyName)
        {
            if (!string.IsNullOrEmpty(propertyName) && Properties != null)
            {
                foreach (SnapshotPropertyInfo propertyItem in Properties)
                {
                    if (StringHelper.Equals(propertyItem.PropertyName, propertyName))
                    {
                        return propertyItem;
                    }
                }
            }
            return null;
        }


        public void SetPropertyValue(String propertyName, String value, Boolean isBaseValue)
        {
            SnapshotPropertyInfo propertyItem = GetPropertyByName(propertyName);
            // On a miss, the list is created if needed and a new entry starts with both values
            // empty. For example, ("Ram", "8", true) on an empty device adds Ram with base "8" and
            // current "". An empty name always misses, so each such call adds another entry.
            if (propertyItem == null)
            {
                if (this.Properties == null)
                {
                    this.Properties = new List<SnapshotPropertyInfo>();
                }
                propertyItem = new SnapshotPropertyInfo() { PropertyName = propertyName, CurrentValue = string.Empty, BaseValue = string.Empty };
                this.Properties.Add(propertyItem);
            }
            if (isBaseValue)
            {
                propertyItem.BaseValue = value;
            }
            else
            {
                propertyItem.CurrentValue = value;
            }
        }


        public void ClearCurrentValues()
        {
            if (this.Properties != null)
            {
                // Entries and their base values stay, and a null list is left as it is.
                foreach (SnapshotPropertyInfo propertyItem in Properties)
                {
                    propertyItem.CurrentValue = "";
                }
            }
        }

    }
}
