/*
 * String constants for the FAT32 and FAT16 format names; FAT16 is spelled "FAT".
 */
namespace CardSetup
{
    public static class FileSystems
    {
        public const string FAT32 = "FAT32";
        public const string FAT16 = "FAT";
    }
}
