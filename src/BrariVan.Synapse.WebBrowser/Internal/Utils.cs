/*
 * Extension that cuts a string to maxLength characters plus "..." when it is longer, and passes
 * null through unchanged.
 */
namespace BrariVan.Synapse.WebBrowser.Internal
{
	static class Utils
	{
		public static string TruncateLongString(this string str, int maxLength)
		{
			if (str == null)
			{
				return null;
			}

			return str.Length <= maxLength ? str : str.Substring(0, maxLength) + "...";
		}
	}
}
