/*
 * Wraps a card ID string as a value object whose equality and hash come only from Value, with
 * Empty holding the empty string.
 */
namespace CardSetup
{
    /// <summary>
    /// Card ID value object.
    /// </summary>
    public class CardId
    {
        public string Value { get; private set; }

        public CardId() : this(string.Empty)
        {
        }

        public CardId(string value)
        {
            Value = value;
        }

        public static readonly CardId Empty = new CardId();

        public override string ToString()
        {
            return string.Format("CardId({0})", Value);
        }

        public bool Equals(CardId other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // This calls the static object.Equals, so two null Values compare as equal.
            return Equals(other.Value, Value);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means a subclass instance never equals a CardId, which keeps
            // Equals symmetric.
            if (obj.GetType() != typeof (CardId)) return false;
            return Equals((CardId) obj);
        }

        public override int GetHashCode()
        {
            return (Value != null ? Value.GetHashCode() : 0);
        }
    }
}
