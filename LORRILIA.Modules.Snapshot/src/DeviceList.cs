using System;
using System.Collections.Generic;
using System.Linq;
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.Snapshot
{
    /// <summary>
    /// What every category's Loader shares: puts what the machine has now on the baseline's devices, matched by
    /// device type and id. A device the baseline lacks is added (no base value); one the machine no longer has keeps
    /// an empty current value. With isBaseValue the values go to the base side, as the baseline is made.
    /// </summary>
    internal static class DeviceList
    {
        public static T Set<T>(this List<T> devices, string deviceTypeName, string deviceId, bool isBaseValue, params string[] namesAndValues)
            where T : SnapshotDeviceInfo, new()
        {
            T device = devices.FirstOrDefault(d => StringHelper.Equals(d.DeviceTypeName, deviceTypeName) && StringHelper.Equals(d.DeviceId, deviceId));
            if (device == null)
            {
                device = new T { DeviceId = deviceId, DeviceTypeName = deviceTypeName };
                devices.Add(device);
            }
            device.Set(isBaseValue, namesAndValues);
            return device;
        }

        public static void Set(this SnapshotDeviceInfo device, bool isBaseValue, params string[] namesAndValues)
        {
            for (int i = 0; i + 1 < namesAndValues.Length; i += 2)
            {
                device.SetPropertyValue(namesAndValues[i], namesAndValues[i + 1], isBaseValue);
            }
        }

        public static string[] Pairs(this IEnumerable<KeyValuePair<string, string>> properties)
        {
            return properties.SelectMany(p => new[] { p.Key, p.Value }).ToArray();
        }

        /// <summary>
        /// For the readers that give one row per device (property name to value, ending with the "DIV" marker):
        /// every property of the row but the marker.
        /// </summary>
        public static void Load(this List<SnapshotDeviceInfo> devices, string deviceTypeName, IEnumerable<Dictionary<string, string>> rows,
            Func<Dictionary<string, string>, string> deviceId, bool isBaseValue)
        {
            foreach (Dictionary<string, string> row in rows)
            {
                devices.Set(deviceTypeName, deviceId(row), isBaseValue, row.Where(p => p.Key != "DIV").Pairs());
            }
        }
    }
}
