using System;

namespace LORRILIA.Core.Helper
{
    public class StringHelper
    {
        /// <summary>
        /// Compares two values as text, ignoring case. Two nulls are equal.
        /// </summary>
        public static new bool Equals(object first, object second)
        {
            if (first == null || second == null)
            {
                return first == null && second == null;
            }
            return string.Equals(first.ToString(), second.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        public static bool StartsWith(string text, string prefix)
        {
            return text != null && prefix != null && text.StartsWith(prefix, StringComparison.OrdinalIgnoreCase);
        }

        public static string ToUpper(string text)
        {
            return text == null ? null : text.ToUpperInvariant();
        }

        public static string GetValue(object value)
        {
            return Util.GetValue(value);
        }
    }
}
