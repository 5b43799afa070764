namespace CardSetup
{
    /// <summary>
    /// The values run from the smallest to the largest category, and ordered comparisons depend on
    /// that order.
    /// </summary>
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
}
