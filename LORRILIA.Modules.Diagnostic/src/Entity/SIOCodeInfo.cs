/*
 * Describes one SIO code with its description, type, category, time and read state, and can be
 * cloned.
 */
using System;

namespace LORRILIA.Modules.Diagnostic.Entity
{
    class SIOCodeInfo
    {
        [Flags]
        public enum SIOCodeInfoReturnCode : uint
        {
            SUCCESS = 0x00,
            /// <summary>
            /// INVALID sets every bit of the uint.
            /// </summary>
            INVALID = 0xffffffff
        }

        public SIOCodeInfo()
        {
            // Unlike the other info types, a new instance starts as SUCCESS.
            this.ReturnCode = SIOCodeInfoReturnCode.SUCCESS;
        }

        public string Code { get; set; }

        public string CodeWithWildcards { get; set; }

        public string Description { get; set; }

        public SIOTypeEnum Type { get; set; }

        public SIOCategoryEnum Category { get; set; }

        public string Time { get; set; }

        public bool WasRead { get; set; }

        public SIOCodeInfoReturnCode ReturnCode { get; set; }

        /// <summary>
        /// Returns a new instance with values copied property by property, so later changes to
        /// either object's properties, such as WasRead, don't reach the other.
        /// </summary>
        public SIOCodeInfo Clone()
        {
            var cloned = new SIOCodeInfo
            {
                Code = this.Code,
                Description = this.Description,
                Type = this.Type,
                Category = this.Category,
                Time = this.Time,
                WasRead = this.WasRead,
                ReturnCode = this.ReturnCode
            };
            return cloned;
        }
    }
}
