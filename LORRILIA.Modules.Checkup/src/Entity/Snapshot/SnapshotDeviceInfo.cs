/*
 * Represents one device in a snapshot as a list of named properties, each holding a base value and
 * a current value. Lookup by name goes through StringHelper.Equals. Both setters update an
 * existing property or append a new one, creating the list on first use. ClearCurrentValues blanks
 * every current value but keeps the base values, so a later round of SetPropertyValue calls can
 * refill them.
 */
using System;
using System.Collections.Generic;
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.Checkup.Entity.Snapshot
{
    class SnapshotDeviceInfo
    {
        public string DeviceId { get; set; }
        public string DeviceTypeName { get; set; }
        public List<SnapshotPropertyInfo> Properties { get; set; }

        /// <summary>
        /// Returns the first property whose name matches. A null or empty name, a null list or no
        /// match all give null.
        /// </summary>
        public SnapshotPropertyInfo GetPropertyByName(string propertyName)
        {
            if (!string.IsNullOrEmpty(propertyName))
                if (Properties != null)
                    foreach (var property in Properties)
                        if (StringHelper.Equals(property.PropertyName, propertyName))
                            return property;

            return null;
        }


        /// <summary>
        /// A property created here gets the value as both its base and its current value. For
        /// example, a new name with value X starts with base X and current X.
        /// </summary>
        public void SetPropertyBaseValue(string propertyName, string value)
        {
            SnapshotPropertyInfo property = GetPropertyByName(propertyName);
            if (property != null)
            {
                property.BaseValue = value;
            }
            else
            {
                if (Properties == null)
                {
                    Properties = new List<SnapshotPropertyInfo>();
                }
                Properties.Add(new SnapshotPropertyInfo()
                {
                    PropertyName = propertyName,
                    CurrentValue = value,
                    BaseValue = value
                });
            }
        }


        /// <summary>
        /// A property created here has an empty base value. For example, a new name with value X
        /// starts with current X and base "".
        /// </summary>
        public void SetPropertyValue(string propertyName, string value)
        {
            SnapshotPropertyInfo property = GetPropertyByName(propertyName);
            if (property != null)
            {
                property.CurrentValue = value;
            }
            else
            {
                if (Properties == null)
                {
                    Properties = new List<SnapshotPropertyInfo>();
                }
                Properties.Add(new SnapshotPropertyInfo()
                {
                    PropertyName = propertyName,
                    CurrentValue = value,
                    BaseValue = ""
                });
            }
        }

        /// <summary>
        /// Only current values are cleared. Names, base values and the number of properties stay
        /// the same.
        /// </summary>
        public void ClearCurrentValues()
        {
            if (Properties != null)
                foreach (var property in Properties)
                    property.CurrentValue = "";
        }
    }
}
