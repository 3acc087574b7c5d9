/*
 * Gathers the resource keys for the combo box's list box, popup content, template, item style and
 * its default, flat and embedded styles, each a ComponentResourceKey owned by this class.
 */
using System.Windows;

namespace BrariVan.Controls.StyleDictionaries
{
	/// <summary>
	/// Shared resources for AutobahnComboBox.
	/// </summary>
	public static class CommonAutobahnComboBox
	{
		/// <summary>
		/// A key matches on owner type and id together, so an entry declared with another owner
		/// type is not found here; ids mix underscore and plain forms, and XAML must repeat each
		/// one exactly.
		/// </summary>
		public static readonly ResourceKey AutobahnComboBoxListBoxKey = new ComponentResourceKey(typeof(CommonAutobahnComboBox), "AutobahnComboBox_ListBox");
		public static readonly ResourceKey PopupContentWithDropShadowKey = new ComponentResourceKey(typeof(CommonAutobahnComboBox), "PopupContentWithDropShadow");
		public static readonly ResourceKey AutobahnComboBoxDefaultTemplateKey = new ComponentResourceKey(typeof(CommonAutobahnComboBox), "AutobahnComboBox_DefaultTemplate");
		public static readonly ResourceKey ListBoxItemSelectOnMouseOverStyleKey = new ComponentResourceKey(typeof(CommonAutobahnComboBox), "ListBoxItemSelectOnMouseOverStyle");
		public static readonly ResourceKey AutobahnComboBoxDefaultStyleKey = new ComponentResourceKey(typeof(CommonAutobahnComboBox), "AutobahnComboBox_DefaultStyle");
		public static readonly ResourceKey AutobahnComboBoxFlatStyleKey = new ComponentResourceKey(typeof(CommonAutobahnComboBox), "AutobahnComboBoxFlatStyle");
		public static readonly ResourceKey AutobahnComboBoxEmbeddedStyleKey = new ComponentResourceKey(typeof(CommonAutobahnComboBox), "AutobahnComboBoxEmbeddedStyle");
	}
}
