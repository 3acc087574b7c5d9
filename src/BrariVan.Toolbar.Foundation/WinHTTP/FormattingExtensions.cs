/*
 * Renders the WinHTTP auto-proxy options as one diagnostic line listing the config URL, detection
 * flags, auto-logon setting and flags. Each item is separated by a comma, and a null URL appends
 * nothing.
 */
using System.Text;

namespace BrariVan.Toolbar.Foundation.WinHTTP
{
    internal static class FormattingExtensions
    {
        public static string Format(this NativeMethods.AutoProxyOptions options)
        {
            var builder = new StringBuilder("AutoProxyOptions:");
            builder.Append(" AutoConfigUrl ").Append(options.AutoConfigUrl).Append(",");
            builder.Append(" AutoDetectFlags ").Append(options.AutoDetectFlags).Append(",");
            builder.Append(" AutoLogonIfChallenged ").Append(options.AutoLogonIfChallenged).Append(",");
            builder.Append(" Flags ").Append(options.Flags).Append(".");

            return builder.ToString();
        }
    }
}
