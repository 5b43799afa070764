/*
 * Sorts a drive's total size into bands whose limits are given in megabytes. A drive smaller than
 * the data to copy is rejected before any band is checked.
 */
namespace CardSetup
{
    public enum SizeCheckResult : int
    {
        NotEnoughSize = 0,
        Normal = 1,
        Large = 2,
        ExtraLarge = 3
    }

    public static class VolumeSize
    {
        public const int Fat16Volume = 2047;
        public const int LargeUnsupportedVolume = 4095;
        public const int MaxSupportedVolume = 32767;
    }

    public static class VolumeSizeChecker
    {
        /// <summary>
        /// The int limits times this long give long products, so 32767 MB multiplies without
        /// overflow.
        /// </summary>
        private const long MB = 1024 * 1024;

        /// <summary>
        /// Checks a drive's total size against the bytes that will be copied onto it.
        /// </summary>
        public static SizeCheckResult Check(long totalSize, long bytesToCopy)
        {
            if (totalSize < bytesToCopy) return SizeCheckResult.NotEnoughSize;
            // Example: a card of 4,294,967,296 bytes (4096 MB) exceeds 4095 × 1,048,576 =
            // 4,293,918,720, so it is Large, not Normal.
            if (totalSize <= VolumeSize.LargeUnsupportedVolume * MB) return SizeCheckResult.Normal;
            if (totalSize <= VolumeSize.MaxSupportedVolume * MB) return SizeCheckResult.Large;
            return SizeCheckResult.ExtraLarge;
        }
    }
}
