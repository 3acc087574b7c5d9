/*
 * Supplies the style for anchorable pane controls and the grid splitter height and width.
 */
#nullable enable
using System.Windows;

namespace Xceed.Wpf.AvalonDock.Controls
{
    public interface IStyleDictionary
    {
        Style AnchorablePaneControlStyle { get; }

        double GridSplitterHeight { get; }

        double GridSplitterWidth { get; }
    }
}
