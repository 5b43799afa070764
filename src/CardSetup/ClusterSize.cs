namespace CardSetup
{
    /// <summary>
    /// Cluster sizes for DriveFormatter; a blank value omits the /A switch.
    /// </summary>
    public class ClusterSize
    {
        /// <summary>
        /// Default cluster size for FAT16.
        /// </summary>
        public const string DefaultFAT16 = "";

        /// <summary>
        /// Default cluster size for FAT32.
        /// </summary>
        public const string DefaultFAT32 = "32K";
    }
}
