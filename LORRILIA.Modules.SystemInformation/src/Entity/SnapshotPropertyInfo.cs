/*
 * One named snapshot value holding a base reading and a current reading. IsDifferent compares the
 * two.
 */
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class SnapshotPropertyInfo
    {
        public string PropertyName { get; set; }
        public string BaseValue { get; set; }
        public string CurrentValue { get; set; }
        /// <summary>
        /// Computed on each read by comparing BaseValue and CurrentValue with StringHelper.Equals.
        /// The setter discards assigned values, so the result always follows the two strings.
        /// </summary>
        public bool IsDifferent 
        {
            get
            {
                return (!StringHelper.Equals(BaseValue, CurrentValue));
            }
            set
            {

            }
        }
    }
}
