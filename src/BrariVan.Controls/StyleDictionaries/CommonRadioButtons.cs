/*
 * Exposes the single key used to look up the default radio button style, scoped to
 * CommonRadioButtons.
 */
namespace BrariVan.Controls.StyleDictionaries
{
	public static class CommonRadioButtons
	{
		// CommonRadioButtons.xaml
		public static readonly System.Windows.ResourceKey DefaultRadioButtonStyleKey = new System.Windows.ComponentResourceKey(typeof (CommonRadioButtons), "DefaultRadioButtonStyle");
	}
}
