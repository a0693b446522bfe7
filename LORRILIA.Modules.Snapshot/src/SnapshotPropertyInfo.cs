/*
 * Pairs a property's base and current string values so that a change between them can be detected.
 */
using LORRILIA.Core;
using System;

namespace LORRILIA.Modules.Snapshot
{
    public class SnapshotPropertyInfo
    {
        public string PropertyName { get; set; }
        public string BaseValue { get; set; }
        public string CurrentValue { get; set; }
        /// <summary>
        /// Computed from the two values on each read; the empty setter discards any assigned value.
        /// </summary>
        public bool IsDifferent { get {
                return !Core.Helper.StringHelper.Equals(BaseValue, CurrentValue); 
            } set { } }
    }
}
