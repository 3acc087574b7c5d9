/*
 * Internal wrapper over a WPF UIElement hosting one item, exposing its sizes and the measure and
 * arrange layout calls.
 */
using System.Windows;

namespace BrariVan.Toolbar.Foundation.UI.Controls.VirtualizingPanels
{
	internal interface IItemContainerInfo
	{
		UIElement UIElement { get; }
		Size DesiredSize { get; }
		bool IsMeasureValid { get; }
		Size MaxSize { get; }
		object Item { get; }
		Size Measure(Size availableSize);
		void Arrange(Rect rect);
	}
}
