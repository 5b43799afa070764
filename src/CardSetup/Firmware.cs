/*
 * Describes one camera model and firmware revision together with its bundle name and volume-format
 * flags. Equality and hashing use Model and Revision only, so BundleName and both flags never
 * affect comparisons.
 */
namespace CardSetup
{
    public class Firmware
    {
        public Firmware(string model, string revision, string bundleName, bool supportsLargeVolumes, bool useFat16For4GbVolume)
        {
            Model = model;
            Revision = revision;
            BundleName = bundleName;
            SupportsLargeVolumes = supportsLargeVolumes;
            UseFat16For4GbVolume = useFat16For4GbVolume;
        }

        public string Model { get; private set; }

        public string Revision { get; private set; }

        public string BundleName { get; private set; }

        public bool SupportsLargeVolumes { get; private set; }

        /// <summary>
        /// Unlike the other properties, this one has a public setter, and changing it leaves
        /// equality and the hash unaffected.
        /// </summary>
        public bool UseFat16For4GbVolume { get; set; }

        public override string ToString()
        {
            return string.Format("Canon {0} Revision {1}", Model, Revision);
        }

        public bool Equals(Firmware other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            return Equals(other.Model, Model) && Equals(other.Revision, Revision);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means a subclass instance never equals a Firmware.
            if (obj.GetType() != typeof(Firmware)) return false;
            return Equals((Firmware)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Multiplies by the prime 397 and then XORs. The unchecked block lets the product
                // wrap instead of throwing when overflow checking is enabled. A null part counts
                // as 0.
                return ((Model != null ? Model.GetHashCode() : 0) * 397) ^ (Revision != null ? Revision.GetHashCode() : 0);
            }
        }
    }
}
