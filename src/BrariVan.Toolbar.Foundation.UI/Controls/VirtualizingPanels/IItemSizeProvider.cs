/*
 * Public contract that maps any item object to a WPF Size.
 */
using System.Windows;
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.Controls.VirtualizingPanels
{
	[PublicAPI]
	public interface IItemSizeProvider
	{
		Size GetSizeForItem(object item);
	}
}
