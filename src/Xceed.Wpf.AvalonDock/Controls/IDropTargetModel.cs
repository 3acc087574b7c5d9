/*
 * Holds the model behind a drop target: its host window, drop area, docking type and tab index. It
 * also performs the drop of a pane group.
 */
#nullable enable
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Controls
{
    internal interface IDropTargetModel
    {
        IOverlayWindowHostWindow Host { get; }

        void Drop(LayoutAnchorablePaneGroup panesToDrop);

        IDropArea DropArea { get; }

        DropTargetType Type { get; }

        int TabIndex { get; }
    }
}
