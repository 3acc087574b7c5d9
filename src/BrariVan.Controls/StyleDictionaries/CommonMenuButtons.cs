/*
 * Holds the keys for the default, lightweight and embedded menu button styles, each scoped to
 * CommonMenuButtons with its own id. A style is found through one of these fields only if its
 * dictionary defines it under the same type and id.
 */
namespace BrariVan.Controls.StyleDictionaries
{
	// CommonMenuButtons.xaml
	public static class CommonMenuButtons
	{
		public static readonly System.Windows.ResourceKey DefaultMenuButtonStyleKey = new System.Windows.ComponentResourceKey(typeof (CommonMenuButtons), "DefaultMenuButtonStyle");
		public static readonly System.Windows.ResourceKey LightweightMenuButtonStyleKey = new System.Windows.ComponentResourceKey(typeof (CommonMenuButtons), "LightweightMenuButtonStyle");
		
		public static readonly System.Windows.ResourceKey EmbeddedMenuButtonStyleKey = new System.Windows.ComponentResourceKey(typeof (CommonMenuButtons), "EmbeddedMenuButtonStyle");
	}
}
