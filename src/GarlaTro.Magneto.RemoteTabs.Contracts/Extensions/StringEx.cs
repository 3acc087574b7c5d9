/*
 * Cuts a string to at most maxLength characters: null or empty input comes back as is, and
 * "abcdef" with 4 gives "abcd".
 */
namespace GarlaTro.Magneto.RemoteTabs.Contracts.Extensions
{
    public static class StringEx
    {
        public static string Truncate(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            if (value.Length > maxLength)
            {
                return value.Substring(0, maxLength);
            }

            return value;
        }
    }
}
