/*
 * Snapshot of one device as a list of named properties, each holding a base value and a current
 * value. Its methods look properties up by name and create them on first use, so the list grows as
 * values are set. Base values describe the reference state and current values the latest reading.
 * Clearing current values keeps the bases for later comparison.
 */
using LORRILIA.Core.Helper;
using System.Collections.Generic;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class SnapshotDeviceInfo
    {
        public string DeviceId { get; set; }
        public string DeviceTypeName { get; set; }
        public List<SnapshotPropertyInfo> Properties { get; set; }
        /// <summary>
        /// Linear scan that returns the first property whose name matches according to
        /// StringHelper.Equals. It returns null for a null or empty name, a null list, or no match.
        /// </summary>
        public SnapshotPropertyInfo GetPropertyByName(string propertyName)
        {
            if(!string.IsNullOrEmpty(propertyName) && Properties != null)
            {
                foreach(SnapshotPropertyInfo property in Properties)
                {
                    if(StringHelper.Equals(property.PropertyName, propertyName))
                    {
                        return property;
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// If the name exists, only BaseValue changes. Otherwise a new property is appended with
        /// base and current both set to value, so it starts with no difference. A null or empty
        /// name never matches, so each such call appends another entry.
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
                // The list is created lazily here, so after this call Properties is never null.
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
        /// If the name exists, only CurrentValue changes. Otherwise a new property is appended with
        /// BaseValue "" and CurrentValue set to value. For example, setting "x" on an unknown name
        /// yields base "" and current "x".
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
        /// Sets every current value to "" and leaves base values intact, ready for a fresh reading.
        /// It does nothing when Properties is null.
        /// </summary>
        public void ClearCurrentValues()
        {
            if(Properties != null)
            {
                foreach(SnapshotPropertyInfo property in Properties)
                {
                    property.CurrentValue = "";
                }
            }
        }
    }
}
