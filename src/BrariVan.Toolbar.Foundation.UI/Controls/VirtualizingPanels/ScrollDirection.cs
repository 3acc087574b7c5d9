/*
 * Public enum that chooses vertical or horizontal scrolling for the virtualizing panels.
 */
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.Controls.VirtualizingPanels
{
	[PublicAPI]
	public enum ScrollDirection { Vertical, Horizontal }
}
