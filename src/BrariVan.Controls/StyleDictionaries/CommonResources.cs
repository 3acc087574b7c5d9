/*
 * Provides keys for a vertical line resource and the default tooltip style, both scoped to
 * CommonResources.
 */
namespace BrariVan.Controls.StyleDictionaries
{
	public static class CommonResources
	{
		public static readonly System.Windows.ResourceKey VerticalLineKey = new System.Windows.ComponentResourceKey(typeof (CommonResources), "VerticalLine");
		/// <summary>
		/// The id is "DefaultToolTip", which is shorter than the field name.
		/// </summary>
		public static readonly System.Windows.ResourceKey DefaultToolTipStyleKey = new System.Windows.ComponentResourceKey(typeof (CommonResources), "DefaultToolTip");
	}
}
