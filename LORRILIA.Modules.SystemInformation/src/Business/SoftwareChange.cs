/*
 * Holds one software entry's descriptive strings; equality and hashing use only IdentifyingNumber
 * and Version, so entries differing just in name or publisher still match.
 */
using System;
using LORRILIA.Core.Helper;

namespace LORRILIA.Modules.SystemInformation.Business
{
    [Serializable]
    internal class SoftwareChange
    {
        public string Name { get; set; }

        public string Description { get; set; }

        public string Caption { get; set; }

        public string IdentifyingNumber { get; set; }

        public string InstallDate { get; set; }

        public string Version { get; set; }

        public string Publisher { get; set; }

        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>
        /// A null or non-SoftwareChange argument gives false; otherwise both IdentifyingNumber and
        /// Version must match through StringHelper.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            bool r = false;
            if (obj != null && obj is SoftwareChange)
            {
                r = StringHelper.Equals(this.IdentifyingNumber, (obj as SoftwareChange).IdentifyingNumber) &&
                    StringHelper.Equals(this.Version, (obj as SoftwareChange).Version);
            }
            return r;
        }

        public override int GetHashCode()
        {
            // A null IdentifyingNumber or Version hashes as an empty string; the two
            // case-insensitive hashes are XOR-combined.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.IdentifyingNumber ?? string.Empty) ^
                   StringComparer.OrdinalIgnoreCase.GetHashCode(this.Version ?? string.Empty);
        }
    }
}
