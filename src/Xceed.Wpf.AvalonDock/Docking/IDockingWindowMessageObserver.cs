/*
 * Receives a window's sizing and moving notifications: entering a size, finishing or aborting a
 * size-move, activation and dragging. Each position is in device pixels or logical units, as its
 * parameter name states.
 */
using System.Windows;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal interface IDockingWindowMessageObserver
    {
        void OnEnterSize();
        void OnExitSizeMove(Point screenPositionInLogicalUnits, Rect windowRectInLogicalUnits);
        void OnWindowActivated(Point screenDeviceMousePosition, Rect screenDeviceWindowRect, Rect windowRectInLogicalUnits);
        void OnWindowDragging(Point screenDeviceMousePosition);

        void OnAbortSizeMove();
    }
}
