namespace DiskPartitionInterface
{
    #region Enumerations
    public enum PartitionStyle
    {
        /// <summary>
        /// Implicit values are MBR = 0, GPT = 1, RAW = 2, so keep this order.
        /// </summary>
        MBR, GPT, RAW
    }

    /// <summary>
    /// Each value is the one-byte partition type code written in an MBR entry, so the numbers must
    /// stay as they are. The gaps, such as 8, 9 and 0xD, have no member here.
    /// </summary>
    public enum MBRPartitionType
    {
        /// <summary>0x0 - Entry Unused</summary>
        EntryUnused = 0,
        /// <summary>0x1 - 12-bit Fat</summary>
        Fat12 = 1,
        /// <summary>0x2 - Xenix file system. XENIX is an old operating system created by Microsoft and licensed 
        /// to a variety of microcomputer makers in the 1980s. It was Microsoft's version of UNIX.</summary>
        Xenix1 = 2,
        /// <summary>0x3 - Xenix file system. XENIX is an old operating system created by Microsoft and licensed 
        /// to a variety of microcomputer makers in the 1980s. It was Microsoft's version of UNIX.</summary>
        Xenix2 = 3,
        /// <summary>0x4 - 16-bit FAT.</summary>
        Fat16 = 4,
        /// <summary>0x5 - Extended MS-DOS Partition</summary>
        Extended = 5,
        /// <summary>0x6 - Huge partition MS-DOS V4</summary>
        Huge = 6,
        /// <summary>0x7 - Installable File System (NTFS)</summary>
        InstallableFileSystem = 7,
        /// <summary>0xA - OS/2 Boot Manager</summary>
        OS2BootManager = 10,
        /// <summary>0xB - Win95 FAT32</summary>
        Fat32 = 11,
        /// <summary>0xC - Win95 FAT32 (LBA)</summary>
        Fat32LBA = 12,
        /// <summary>0xE - Win95 FAT16 (LBA)</summary>
        Fat16LBA = 14,
        /// <summary>0xF - Win95 Extended (LBA)</summary>
        ExtendedLBA = 15,
        /// <summary>0x41 - PowerPC Reference Platform (PReP) Boot Partition</summary>
        PReP = 65,
        /// <summary>0x42 - Windows Logical Disk Manager (LDM) Partition associated with a dynamic disk</summary>
        LogicalDiskManager = 66,
        /// <summary>0x63 - Unix</summary>
        Unix = 99,
        /// <summary>0x84 - Hibernation partition</summary>
        HibernatePartition = 132,
    }

    /// <summary>
    /// No values are given, so each member's number is its position, from EntryUnused = 0 to
    /// IBMGeneralParallelFS = 10. Inserting or reordering members renumbers the ones after it.
    /// </summary>
    public enum GPTPartitionType
    {
        EntryUnused,
        BasicData,
        EFISystem,
        MicrosoftReserved,
        LDMMetadata,
        LDMData,
        MicrosoftRecovery,
        MBRScheme,
        BiosBoot,
        IntelFastFlash,
        IBMGeneralParallelFS
    }
    #endregion
}
