/*
 * Drives drop-target feedback while a window is dragged. Each UpdateMouseLocation finds the
 * overlay host under the pointer and shows its overlay. It then shows targets for the drop areas
 * the pointer is inside and picks one target to preview. Three fields carry state between calls:
 * the current overlay, the current target and the list of entered areas. Drop and Abort tear all
 * of this down through DragLeaveCurrentOverlay, and Drop also returns the target that was under
 * the pointer.
 */
namespace Xceed.Wpf.AvalonDock.Docking
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;

    using Common.Logging;

    using Xceed.Wpf.AvalonDock.Controls;

    using GarlaTro.UI.Windows;

    internal sealed class DragService : IDragService
    {
        private static readonly ILog Logger = LogManager.GetLogger<DragService>();

        private readonly IWindow _draggingEntityWindow;
        private readonly IDockingManager _dockingManager;

        private IDropTarget _currentDropTarget;
        private IOverlayWindow _currentOverlayWindow;
        /// <summary>
        /// The drop areas whose targets are shown right now. They are kept so their targets can be
        /// hidden when the pointer leaves or the overlay is torn down.
        /// </summary>
        private readonly List<IDropArea> _currentWindowAreasEntered = new List<IDropArea>();

        public DragService(IDockingManager dockingManager, IWindow draggingEntityWindow)
        {
            this._draggingEntityWindow = draggingEntityWindow;
            this._dockingManager = dockingManager;
        }

        public IDropTarget Drop(Point screenDeviceMousePosition)
        {
            // Updating first makes the returned target reflect the release point rather than the
            // last move.
            this.UpdateMouseLocation(screenDeviceMousePosition);

            return this.DragLeaveCurrentOverlay();
        }

        public void UpdateMouseLocation(Point screenDeviceMousePosition)
        {
            // The current overlay is passed along, and newOverlayHostWindow comes back null when
            // no host is under the pointer.
            this._dockingManager.TryGetOverlayWindowUnderMouse(screenDeviceMousePosition, this._draggingEntityWindow, this._currentOverlayWindow, out var newOverlayHostWindow);

            if ((this._currentOverlayWindow == null) ||
                (this._currentOverlayWindow.Host != newOverlayHostWindow))
            {
                // Switching hosts tears down the old overlay, its previews and its areas before a
                // new one is shown. When both the current overlay and the new host are null,
                // nothing is shown and the method returns.
                this.DragLeaveCurrentOverlay();

                if (newOverlayHostWindow == null)
                {
                    // nothing under mouse - we do not show anything
                    return;
                }

                Logger.InfoFormat("Showing drop target overlay for window {0}-{1}, owner {2}-{3}", newOverlayHostWindow.Handle, newOverlayHostWindow.Title, this._draggingEntityWindow.Handle, this._draggingEntityWindow.Title);

                // The returned overlay is the one all later show and hide calls go to, until it is
                // torn down.
                this._currentOverlayWindow = newOverlayHostWindow.ShowOverlayWindow(this._draggingEntityWindow.Handle, newOverlayHostWindow.Handle);
            }

            // The current target is dropped once the pointer leaves it, which lets the step below
            // pick another one.
            if (this._currentDropTarget != null && !this._currentDropTarget.HitTest(screenDeviceMousePosition))
            {
                this._currentOverlayWindow.HideDropPreview();

                this._currentDropTarget = null;
            }

            // ToList snapshots the areas to leave, because the ForEach removes them from the list
            // being filtered.
            this._currentWindowAreasEntered.Where(a => !a.PaneControlRect.PhysicalRectToScreen.Contains(screenDeviceMousePosition)).ToList().ForEach(
                a =>
                    {
                        this._currentOverlayWindow.HideDropTargetsForArea(a);

                        this._currentWindowAreasEntered.Remove(a);
                    });

            // Only areas not already in the list are taken, so ShowDropTargetsForArea runs once
            // per entry into an area.
            var windowAreasEntered = this._currentOverlayWindow.Host.GetDropAreas().Where(da => !this._currentWindowAreasEntered.Contains(da) && da.PaneControlRect.PhysicalRectToScreen.Contains(screenDeviceMousePosition)).ToList();

            this._currentWindowAreasEntered.AddRange(windowAreasEntered);

            windowAreasEntered.ForEach(a =>
            {
                this._currentOverlayWindow.ShowDropTargetsForArea(a);
            });

            if ((this._currentDropTarget == null) && (this._currentWindowAreasEntered.Count > 0))
            {
                // The first target in GetTargets order that contains the pointer wins. None is
                // searched while the pointer is outside every drop area.
                this._currentDropTarget = this._currentOverlayWindow.GetTargets().FirstOrDefault(dt => dt.HitTest(screenDeviceMousePosition));
                if (this._currentDropTarget != null)
                {
                    this._currentOverlayWindow.ShowDropPreview(this._currentDropTarget);
                }
            }
        }

        public void Abort()
        {
            this.DragLeaveCurrentOverlay();
        }

        /// <summary>
        /// Returns the drop target that was current and clears it. When there is no overlay it
        /// returns null and changes nothing.
        /// </summary>
        private IDropTarget DragLeaveCurrentOverlay()
        {
            if (this._currentOverlayWindow == null)
            {
                return null;
            }

            if (this._currentDropTarget != null)
            {
                this._currentOverlayWindow.HideDropPreview();
            }

            this._currentWindowAreasEntered.ForEach(a =>
            {
                this._currentOverlayWindow.HideDropTargetsForArea(a);
            });

            this._currentWindowAreasEntered.Clear();

            this._currentOverlayWindow.Host.HideOverlayWindow();
            this._currentOverlayWindow = null;

            // Interlocked.Exchange reads the target and nulls the field in one step.
            return System.Threading.Interlocked.Exchange(ref this._currentDropTarget, null);
        }
    }
}
