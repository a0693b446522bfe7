/*
 * Pairs a property's baseline value with its current value and reports whether they differ, using
 * StringHelper.Equals for the comparison.
 */
using LORRILIA.Core.Helper;
using System;

namespace LORRILIA.Modules.Checkup.Entity.Snapshot
{
    class SnapshotPropertyInfo
    {
        public string PropertyName { get; set; }

        public string BaseValue { get; set; }

        public string CurrentValue { get; set; }

        public bool IsDifferent
        {
            get
            {
                return !StringHelper.Equals(this.BaseValue, this.CurrentValue);
            }
            // The setter discards any value assigned to it, so IsDifferent is always worked out
            // from BaseValue and CurrentValue.
            set
            {
            }
        }
    }
}
