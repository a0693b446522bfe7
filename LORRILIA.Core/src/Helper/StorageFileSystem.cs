namespace LORRILIA.Core.Helper
{
    /// <summary>
    /// File system names as uppercase strings. FAT is a prefix of FAT32, so match them exactly.
    /// </summary>
    public static class StorageFileSystem
    {
        public const string RAW = "RAW";
        public const string FAT = "FAT";
        public const string FAT32 = "FAT32";
        public const string NTFS = "NTFS";
    }
}
