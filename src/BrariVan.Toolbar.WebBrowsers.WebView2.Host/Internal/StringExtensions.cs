/*
 * Cuts an overlong string to maxLength characters and appends three dots.
 */
namespace BrariVan.Toolbar.WebBrowsers.WebView2.Host.Internal
{
    internal static class StringExtensions
    {
        public static string TruncateWithEllipsis(this string value, int maxLength)
        {
            if (string.IsNullOrEmpty(value) || value.Length <= maxLength)
                return value;

            // For "abcdef" and maxLength 3 this gives "abc...", so a shortened result is three
            // characters longer than maxLength.
            return value.Substring(0, maxLength) + "...";
        }
    }
}
