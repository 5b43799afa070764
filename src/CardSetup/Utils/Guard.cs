using System;

namespace CardSetup.Utils
{
    /// <summary>
    /// Argument and state checks that throw when they fail.
    /// </summary>
    internal static class Guard
    {
        public static void ArgumentNotNull(object value, string name)
        {
            if (value == null) throw new ArgumentNullException(name);
        }

        public static void NotEmpty(string value, string name)
        {
            if (string.IsNullOrEmpty(value)) throw new ArgumentException("Value must not be empty.", name);
        }

        /// <summary>
        /// Throws the exception that createException makes when value is null.
        /// </summary>
        public static void NotNull(object value, Func<Exception> createException)
        {
            if (value == null) throw createException();
        }
    }
}
