/*
 * Hides a newly shown window off screen while the Ambassador observer is told about it. For a
 * component with ComponentMetadata, a per-window WindowSplashController records the window's
 * location and state and moves it just past the virtual screen bounds. It then waits until the
 * window is loaded and its content rendered. Next, on the UI task factory, it reports a descriptor
 * holding the original layout and the window handle. The show task becomes true when the observer
 * returns true. On false, fault or cancellation, the window is put back where it was and the task
 * becomes false.
 */
using Common.Logging;

using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Metadata;
using BrariVan.Shell.Core.Modularity;

using System;
using System.Threading.Tasks;
using System.Windows;

using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Windows;

using static BrariVan.Common.Extensions.ThreadingExtensions;

namespace GarlaTro.Magneto.Ambassador
{
    internal sealed class AmbassadorSplashScreenStrategy : ISplashScreenStrategy
    {
        private static readonly ILog Logger = LogManager.GetLogger("GarlaTro");

        private readonly IAmbassadorObserver _observer;
        private readonly IScreenService _screenService;

        public AmbassadorSplashScreenStrategy(IAmbassadorObserver observer, IScreenService screenService)
        {
            Guard.ArgumentIsNotNull(observer, nameof(observer));
            Guard.ArgumentIsNotNull(screenService, nameof(screenService));

            _observer = observer;
            _screenService = screenService;
        }

        public Task<bool> OnShowWindowAsync(IUiComponent component, UiKey correlationId, IWindow window, TaskFactory uiTaskFactory)
        {
            Guard.ArgumentIsNotNull(window, nameof(window));
            Guard.ArgumentIsNotNull(component, nameof(component));
            Guard.ArgumentIsNotNull(uiTaskFactory, nameof(uiTaskFactory));

            // Without metadata no descriptor can be built, so the window is left in place and
            // false is returned at once.
            if (!component.TryGetController(out ComponentMetadata metadata))
            {
                return FalseTask;
            }

            // Each call gets its own controller holding this window's captured state.
            var controller = new WindowSplashController(this, component, correlationId, window, metadata, uiTaskFactory);

            return controller.ShowAsync();
        }

        private sealed class WindowSplashController
        {
            private readonly IWindow _window;
            private readonly TaskFactory _taskFactory;
            private readonly AmbassadorSplashScreenStrategy _owner;
            private readonly Point _originalLocation;
            private readonly WindowState _originalWindowState;
            private readonly AmbassadorWindowComponentDescriptor _descriptor;
            /// <summary>
            /// One pixel past the right and bottom edges of the virtual screen. For example, bounds
            /// with Right 3840 and Bottom 1080 give (3841, 1081), outside every screen.
            /// </summary>
            private readonly Point _invisibleLocation;

            /// <summary>
            /// Stays pending until the window has loaded, rendered and the observer call has
            /// finished. Only OnOpenWindowComponent's continuation completes it.
            /// </summary>
            private readonly TaskCompletionSource<bool> _showCompletionSource = new TaskCompletionSource<bool>();

            public WindowSplashController(
                AmbassadorSplashScreenStrategy owner,
                IUiComponent component,
                UiKey correlationId,
                IWindow window,
                ComponentMetadata metadata,
                TaskFactory taskFactory)
            {
                _owner = owner;
                _window = window;
                _taskFactory = taskFactory;

                // Captured in the constructor, before ShowAsync moves the window, so these are the
                // values used for restoring and for the reported layout.
                _originalLocation = _window.Location;
                _originalWindowState = _window.WindowState;

                Rect layout = _owner._screenService.GetVirtualScreenBounds();

                _invisibleLocation = new Point(layout.Right + 1, layout.Bottom + 1);

                // Built once here, so the reported size, active flag and title are the values at
                // construction.
                _descriptor = new AmbassadorWindowComponentDescriptor(
                    CreateWindowComponentDescriptor(component, metadata, correlationId),
                    CreateWindowLayout(_window),
                    _window.Handle);
            }

            public Task<bool> ShowAsync()
            {
                // The move happens before waiting for load and render, so the window renders off
                // screen.
                MoveWindowToInvisibleArea();

                if (_window.IsLoaded)
                {
                    // Each wait is skipped when its condition already holds; otherwise a callback
                    // continues the chain.
                    WaitRendered();
                }
                else
                {
                    Logger.DebugFormat("WindowSplashController.ShowAsync window.IsLoaded = false, waiting to load {0}", _descriptor);

                    _window.WhenLoaded(_ => WaitRendered());
                }

                return _showCompletionSource.Task;
            }

            private void WaitRendered()
            {
                if (_window.IsContentRendered)
                {
                    // Both branches start the observer call through the UI task factory.
                    _taskFactory.StartNew(OnOpenWindowComponent);
                }
                else
                {
                    Logger.DebugFormat("WindowSplashController.WaitRendered window.IsContentRendered = true, waiting to render {0}", _descriptor);

                    _window.WhenContentRendered(_ => _taskFactory.StartNew(OnOpenWindowComponent));
                }
            }

            private static IAmbassadorComponentDescriptor CreateWindowComponentDescriptor(
                IUiComponent component,
                ComponentMetadata metadata,
                UiKey correlationId)
            {
                // Windows are always reported with the desktop region as root and as not restored
                // from layout.
                return new AmbassadorComponentDescriptor(
                    component.ComponentKey,
                    metadata.FactoryKey,
                    component.RegionKey,
                    metadata.RegionKey,
                    correlationId,
                    DesktopRegionBuilder.Key,
                    false);
            }

            private WindowLayout CreateWindowLayout(IWindow window)
            {
                // Position and state come from the captured originals, not the current off-screen
                // values. Size, active flag and title are read from the window. The remaining
                // arguments are fixed null, false and 0 values.
                return new WindowLayout(
                    _originalLocation.X,
                    _originalLocation.Y,
                    window.Width,
                    window.Height,
                    window.IsActive,
                    _originalWindowState,
                    window.Title,
                    null,
                    false,
                    false,
                    false,
                    0,
                    null,
                    false);
            }

            private void OnOpenWindowComponent()
            {
                Logger.DebugFormat("WindowSplashController.OnOpenWindowComponent {0}", _descriptor);

                _owner._observer.OnOpenWindowComponentAsync(_descriptor)
                    .ContinueWith(
                    task =>
                    {
                        // On true the window stays where it is. Any other outcome, including a
                        // fault or cancellation, restores it and completes with false, so the show
                        // task never faults from the observer.
                        if (task.Status == TaskStatus.RanToCompletion && task.Result)
                        {
                            _showCompletionSource.TrySetResult(true);
                        }
                        else
                        {
                            RestoreWindowPosition();

                            _showCompletionSource.TrySetResult(false);
                        }
                    },
                    _taskFactory.Scheduler);
            }

            private void MoveWindowToInvisibleArea()
            {
                Logger.DebugFormat("WindowSplashController.MoveWindowToInvisibleArea {0}", _descriptor);

                // Normal is set before moving. The restore later writes these two in reverse
                // order, location first and then the original state.
                _window.WindowState = WindowState.Normal;
                _window.Location = _invisibleLocation;
            }

            private void RestoreWindowPosition()
            {
                Logger.DebugFormat("WindowSplashController.RestoreWindowPosition {0}", _descriptor);

                _window.Location = _originalLocation;
                _window.WindowState = _originalWindowState;
            }
        }
    }
}
