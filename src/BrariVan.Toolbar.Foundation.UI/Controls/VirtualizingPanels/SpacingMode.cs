/*
 * Public enum with four spacing options: none, uniform, between items only, start and end only.
 */
using JetBrains.Annotations;

namespace BrariVan.Toolbar.Foundation.UI.Controls.VirtualizingPanels
{
	[PublicAPI]
	public enum SpacingMode
	{
		None,
		Uniform,
		BetweenItemsOnly,
		StartAndEndOnly
	}
}
