/*
 * Internal twin of the public file system names; FAT and FAT32 are distinct strings, so an exact
 * match on FAT does not cover FAT32.
 */
using System;

namespace LORRILIA.Modules.SystemInformation.Enumeration
{
    static class StorageFileSystemEnum
    {
        //http://msdn.microsoft.com/en-us/library/aa394173(VS.85).aspx
        //Win32_LogicalDisk Class
        //FIle System
        public const String RAW = "RAW";
        public const String FAT = "FAT";
        public const String FAT32 = "FAT32";
        public const String NTFS = "NTFS";
    }
}
