/*
 * Formats a string with string.Format, so resource strings can be filled in fluently.
 */
namespace BrariVan.Common {
    public static class ResourceExtensions {
        public static string FormatWithArguments(this string format, params object[] arguments) {
            return string.Format(format, arguments);
        }
    }
}
