/*
 * Represents one drop spot. It hit-tests a drag point, supplies its preview geometry, and is
 * backed by a model.
 */
#nullable enable
using System.Windows;
using System.Windows.Media;

namespace Xceed.Wpf.AvalonDock.Controls
{
    internal interface IDropTarget
    {
        IDropTargetModel Model { get; }

        Geometry GetPreviewPath();

        bool HitTest(Point dragPoint);
    }
}
