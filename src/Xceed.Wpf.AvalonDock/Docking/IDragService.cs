/*
 * Follows a drag through mouse position updates, then either drops, yielding the target that was
 * hit or null, or aborts.
 */
#nullable enable
using System.Windows;
using Xceed.Wpf.AvalonDock.Controls;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal interface IDragService
    {
        void UpdateMouseLocation(Point screenDeviceMousePosition);

        IDropTarget? Drop(Point screenPositionInLogcalUnits);

        void Abort();
    }
}
