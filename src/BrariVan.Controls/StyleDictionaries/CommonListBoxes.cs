/*
 * Publishes the keys for the default list box style and the default list box item style. Both are
 * scoped to the CommonListBoxes type, each with its own string id.
 */
namespace BrariVan.Controls.StyleDictionaries
{
	public static class CommonListBoxes
	{
		// CommonListBoxes.xaml
		public static readonly System.Windows.ResourceKey DefaultListBoxStyleKey = new System.Windows.ComponentResourceKey(typeof (CommonListBoxes), "DefaultListBoxStyle");
		public static readonly System.Windows.ResourceKey DefaultListBoxItemStyleKey = new System.Windows.ComponentResourceKey(typeof (CommonListBoxes), "DefaultListBoxItemStyle");
	}
}
