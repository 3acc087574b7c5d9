/*
 * Wraps a docking area manager's window-message handling and forwards every call to it. When a
 * size operation begins on a layout with at least the threshold number of anchorable panes, it
 * asks the degradation handler to degrade and keeps the disposable it returns. Exit or abort of
 * the size-move disposes that value before forwarding, which ends the degradation.
 */
using System.Linq;
using System.Reactive.Disposables;
using System.Windows;
using GarlaTro.UI.Contracts.Windows;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal sealed class ResizeDegradationThreshold : IDockingWindowMessageObserver
    {
        private readonly IDockingAreaManager _messageObserver;
        private readonly IDragFullWindowDegradationHandler _degradationHandler;

        private readonly int _resizeDegradationThreshold;
        /// <summary>
        /// Starts as the empty disposable, so an exit or abort with no degradation disposes
        /// something harmless.
        /// </summary>
        private readonly SerialDisposable _disposable = new SerialDisposable { Disposable = System.Reactive.Disposables.Disposable.Empty };

        public ResizeDegradationThreshold(IDockingAreaManager messageObserver, IDragFullWindowDegradationHandler degradationHandler, int resizeDegradationThreshold)
        {
            _messageObserver = messageObserver;
            _degradationHandler = degradationHandler;
            _resizeDegradationThreshold = resizeDegradationThreshold;
        }

        public void OnEnterSize()
        {
            var layoutAnchorablePanes = _messageObserver.WindowElementLayoutModel.Descendents().OfType<LayoutAnchorablePane>();

            // True when there are at least threshold panes, without counting all of them. With a
            // threshold of 3, three panes skip two and leave one, so degradation starts; two panes
            // leave none. A threshold of 0 or less skips nothing and degrades whenever any pane
            // exists.
            if (layoutAnchorablePanes.Skip(_resizeDegradationThreshold - 1).Any())
            {
                _disposable.Disposable = _degradationHandler.Degrade();
            }

            _messageObserver.OnEnterSize();
        }

        public void OnExitSizeMove(Point screenPositionInLogicalUnits, Rect windowRectInLogicalUnits)
        {
            // Disposing the current value ends degradation; the value stays set, and disposing it
            // again later must be harmless. An aborted size-move ends it in OnAbortSizeMove.
            _disposable.Disposable.Dispose();

            _messageObserver.OnExitSizeMove(screenPositionInLogicalUnits, windowRectInLogicalUnits);
        }

        public void OnWindowActivated(Point screenDeviceMousePosition, Rect screenDeviceWindowRect, Rect windowRectInLogicalUnits)
        {
            _messageObserver.OnWindowActivated(screenDeviceMousePosition, screenDeviceWindowRect, windowRectInLogicalUnits);
        }

        public void OnWindowDragging(Point screenDeviceMousePosition)
        {
            _messageObserver.OnWindowDragging(screenDeviceMousePosition);
        }

        public void OnAbortSizeMove()
        {
            _disposable.Disposable.Dispose();

            _messageObserver.OnAbortSizeMove();
        }
    }
}
