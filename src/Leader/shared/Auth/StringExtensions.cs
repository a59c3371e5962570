namespace System
{
    public static class StringExtensions
    {
        public static bool IsEquals(this string s, string other, bool ignoreCase)
        {
            return string.Equals(s, other, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// parse int, null when the text is not a number.
        /// </summary>
        public static int? ToInt32(this string s)
        {
            return int.TryParse(s, out var value) ? value : null;
        }

        /// <summary>
        /// parse int into value, return whether the text parsed.
        /// </summary>
        public static bool ToInt32(this string s, ref int value)
        {
            return int.TryParse(s, out value);
        }
    }
}
