/*
 * One SIO code entry: the code, a wildcard form of it, a description, type and category enums, a
 * time string, a read flag and a return code. Clone lets callers take a separate copy before
 * changing it.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class SIOCodeInfo
    {
        #region Constructors
        /// <summary>
        /// Unlike most sibling result types, this one starts at SUCCESS rather than INVALID.
        /// </summary>
        public SIOCodeInfo()
        {
            ReturnCode = SIOCodeInfoReturnCode.SUCCESS;
        }
        #endregion
        #region Properties
        public string Code { get; set; }
        public string CodeWithWildcards { get; set; }
        public string Description { get; set; }
        public SIOTypeEnum Type { get; set; }
        public SIOCategoryEnum Category { get; set; }
        public string Time { get; set; }
        public bool WasRead { get; set; }
        public SIOCodeInfoReturnCode ReturnCode { get; set; }
        #endregion
        #region Methods
        /// <summary>
        /// Builds a new instance through the constructor, then assigns the listed properties onto
        /// it. Afterwards, changing WasRead or Time on the copy leaves the original unchanged.
        /// </summary>
        public SIOCodeInfo Clone()
        {
            SIOCodeInfo codeInfo = new SIOCodeInfo();
            codeInfo.Code = Code;
            codeInfo.Description = Description;
            codeInfo.Type = Type;
            codeInfo.Category = Category;
            codeInfo.Time = Time;
            codeInfo.WasRead = WasRead;
            codeInfo.ReturnCode = ReturnCode;

            return codeInfo;
        }
        #endregion
        #region Enums
        [Flags]
        public enum SIOCodeInfoReturnCode : uint
        {
            SUCCESS = 0,
            /// <summary>
            /// INVALID sets all 32 bits, so it contains every other flag, and HasFlag of any value
            /// on it returns true. To test for INVALID itself, compare with ==.
            /// </summary>
            INVALID = 0xFFFFFFFF,
        }
        #endregion
    }
}
