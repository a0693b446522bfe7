/*
 * Whole-machine snapshot: a creation date string, per-category device lists, one memory entry and
 * a flags return code. The constructor sets that code to INVALID, so a snapshot no reader has
 * filled is distinguishable from SUCCESS.
 */
using System;
using System.Collections.Generic;

namespace LORRILIA.Modules.SystemInformation.Entity
{
    internal class SnapshotInfo
    {
        #region Constructors
        public SnapshotInfo()
        {
            ReturnCode = SnapshotInfoReturnCode.INVALID;
        }
        #endregion
        #region Properties
        public string DateOfCreation { get; set; }
        public List<SnapshotHardDriveInfo> HardDrives { get; set; }
        public SnapshotMemoryInfo Memory { get; set; }
        public List<SnapshotDeviceInfo> Motherboard { get; set; }
        public List<SnapshotDeviceInfo> Processors { get; set; }
        public List<SnapshotDeviceInfo> Network { get; set; }
        public List<SnapshotDeviceInfo> Programs { get; set; }
        public List<SnapshotDeviceInfo> VideoCards { get; set; }
        public List<SnapshotDeviceInfo> StartupPrograms { get; set; }
        public List<SnapshotDeviceInfo> SoundCards { get; set; }
        public SnapshotInfoReturnCode ReturnCode { get; set; }
        #endregion
        #region Enums
        /// <summary>
        /// Each of the nine categories owns two adjacent bits: even for "unable to read" and odd
        /// for "invalid data". Hard drives use bits 0 and 1, and sound cards use bits 16 and 17. An
        /// unreadable network plus invalid programs data is 256 | 2048 = 2304, so one value can
        /// report several categories at once.
        /// </summary>
        [Flags]
        public enum SnapshotInfoReturnCode : UInt32
        {
            SUCCESS = 0,
            UNABLE_TO_READ_HARDDRIVES = 1 << 0,
            INVALID_HARDDRIVES_DATA = 1 << 1,
            UNABLE_TO_READ_MEMORY = 1 << 2,
            INVALID_MEMORY_DATA = 1 << 3,
            UNABLE_TO_READ_MOTHERBOARD = 1 << 4,
            INVALID_MOTHERBOARD_DATA = 1 << 5,
            UNABLE_TO_READ_PROCESSORS = 1 << 6,
            INVALID_PROCESSORS_DATA = 1 << 7,
            UNABLE_TO_READ_NETWORK = 1 << 8,
            INVALID_NETWORK_DATA = 1 << 9,
            UNABLE_TO_READ_PROGRAMS = 1 << 10,
            INVALID_PROGRAMS_DATA = 1 << 11,
            UNABLE_TO_READ_VIDEO_CARDS = 1 << 12,
            INVALID_VIDEO_CARDS_DATA = 1 << 13,
            UNABLE_TO_READ_STARTUP_PROGRAMS = 1 << 14,
            INVALID_STARTUP_PROGRAMS_DATA = 1 << 15,
            UNABLE_TO_READ_SOUND_CARDS = 1 << 16,
            INVALID_SOUND_CARDS_DATA = 1 << 17,

            /// <summary>
            /// Bits 18 through 29 are unused. The two top bits match the layout of the other result
            /// enums in this module.
            /// </summary>
            DISABLED_BY_ADMINISTRATOR = 1 << 30,
            INVALID = 1u << 31,
        }
        #endregion
    }
}
