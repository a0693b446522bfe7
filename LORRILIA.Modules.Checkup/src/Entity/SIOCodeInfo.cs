/*
 * Describes one Super I/O code, either a catalogue entry or a matched occurrence. It carries a
 * return code that is set to SUCCESS when the object is constructed.
 */
using System;

namespace LORRILIA.Modules.Checkup.Entity
{
    class SIOCodeInfo
    {
        [Flags]
        public enum SIOCodeInfoReturnCode : uint
        {
            SUCCESS = 0,
            /// <summary>
            /// INVALID sets all 32 bits, so HasFlag(INVALID) is true only for INVALID itself.
            /// </summary>
            INVALID = 0xFFFFFFFF //4294967295
        }

        public SIOCodeInfo()
        {
            ReturnCode = SIOCodeInfoReturnCode.SUCCESS;
        }

        public string Code { get; set; }
        /// <summary>
        /// Holds the catalogue pattern, which may contain '_', that matched the value in Code.
        /// </summary>
        public string CodeWithWildcards { get; set; }
        public string Description { get; set; }
        public SIOTypeEnum Type { get; set; }
        public SIOCategoryEnum Category { get; set; }
        public string Time { get; set; }
        public Boolean WasRead { get; set; }
        public SIOCodeInfoReturnCode ReturnCode { get; set; }

        /// <summary>
        /// Copies every property except CodeWithWildcards, which stays null in the copy.
        /// FindSIOCodeInfo sets that property on its copy after cloning.
        /// </summary>
        public SIOCodeInfo Clone()
        {
            SIOCodeInfo clone = new SIOCodeInfo()
            {
                Code = Code,
                Description = Description,
                Type = Type,
                Category = Category,
                Time = Time,
                WasRead = WasRead,
                ReturnCode = ReturnCode
            };
            return clone;
        }
    }
}
