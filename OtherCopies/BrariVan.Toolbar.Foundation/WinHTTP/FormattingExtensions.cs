/*
 * Renders WinHTTP auto-proxy options as one line of text for logging, e.g. "AutoProxyOptions:
 * AutoConfigUrl x, AutoDetectFlags y, AutoLogonIfChallenged True, Flags z."
 */
using System.Text;

namespace BrariVan.Toolbar.Foundation.WinHTTP
{
	internal static class FormattingExtensions
	{
		public static string Format(this NativeMethods.AutoProxyOptions options)
		{
			// A null AutoConfigUrl appends nothing, which leaves "AutoConfigUrl ," in the output.
			return new StringBuilder("AutoProxyOptions:")
				.Append(" AutoConfigUrl ").Append(options.AutoConfigUrl).Append(",")
				.Append(" AutoDetectFlags ").Append(options.AutoDetectFlags).Append(",")
				.Append(" AutoLogonIfChallenged ").Append(options.AutoLogonIfChallenged).Append(",")
				.Append(" Flags ").Append(options.Flags).Append(".").ToString();
		}
	}
}
