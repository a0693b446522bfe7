/*
 * Holds one snapshot: a creation date string, the hard drives, the memory, and separate device
 * lists for motherboard, processors, network, programs, video cards, startup programs and sound
 * cards. It also carries a flag-based return code that records which parts failed.
 */
using System;
using System.Collections.Generic;

namespace LORRILIA.Modules.Checkup.Entity.Snapshot
{
    class SnapshotInfo
    {
        public SnapshotInfo() 
        {
            // Starts as INVALID rather than SUCCESS, which is zero, so a snapshot that nobody
            // finished filling is never taken for a good one.
            this.ReturnCode = SnapshotInfo.SnapshotInfoReturnCode.INVALID;
        }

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

        /// <summary>
        /// The flags combine, with one read-failure bit and one invalid-data bit for each category.
        /// For example, UNABLE_TO_READ_MEMORY | INVALID_NETWORK_DATA is 4 | 512 = 516. Because
        /// SUCCESS is 0, test for it by equality, since HasFlag(SUCCESS) is true for every value.
        /// </summary>
        [FlagsAttribute]
        public enum SnapshotInfoReturnCode : uint
        {
            SUCCESS = 0u,
            UNABLE_TO_READ_HARDDRIVES = 1u << 0,
            INVALID_HARDDRIVES_DATA = 1u << 1,
            UNABLE_TO_READ_MEMORY = 1u << 2,
            INVALID_MEMORY_DATA = 1u << 3,
            UNABLE_TO_READ_MOTHERBOARD = 1u << 4,
            INVALID_MOTHERBOARD_DATA = 1u << 5,
            UNABLE_TO_READ_PROCESSORS = 1u << 6,
            INVALID_PROCESSORS_DATA = 1u << 7,
            UNABLE_TO_READ_NETWORK = 1u << 8,
            INVALID_NETWORK_DATA = 1u << 9,
            UNABLE_TO_READ_PROGRAMS = 1u << 10,
            INVALID_PROGRAMS_DATA = 1u << 11,
            UNABLE_TO_READ_VIDEO_CARDS = 1u << 12,
            INVALID_VIDEO_CARDS_DATA = 1u << 13,
            UNABLE_TO_READ_STARTUP_PROGRAMS = 1u << 14,
            INVALID_STARTUP_PROGRAMS_DATA = 1u << 15,
            UNABLE_TO_READ_SOUND_CARDS = 1u << 16,
            INVALID_SOUND_CARDS_DATA = 1u << 17,
            /// <summary>
            /// Bits 18 through 29 are unused, and the top two bits mark the whole snapshot as
            /// disabled or invalid.
            /// </summary>
            DISABLED_BY_ADMINISTRATOR = 1u << 30,
            INVALID = 1u << 31
        }
    }
}
