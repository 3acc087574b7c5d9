/*
 * Joins arguments with spaces, hiding the value of any ngl.saml= argument.
 */
using System.Linq;

namespace BrariVan.Toolbar.Lite
{
    internal static class FormattingHelper
    {
        public static string FormatArgs(this string[] args)
        {
            // Null elements pass through unchanged.
            return string.Join(" ", args.Select(x => x != null && x.StartsWith("ngl.saml=") ? "ngl.saml=<hidden>" : x));
        }
    }
}
