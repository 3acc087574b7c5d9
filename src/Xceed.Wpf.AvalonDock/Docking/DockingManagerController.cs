/*
 * Shared controller that maps window handles to their docking area managers and routes events to
 * them. Registering the first window hooks PropertyChanged on the layout root and, when the hook
 * flag is set, sets up focus management; removing the last registration unhooks both. A change of
 * the root's active content is sent to the manager of the window that holds the element. Drop
 * completion and AttachDrag look up the manager by handle and throw when the handle is not
 * registered.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using BrariVan.Common;
using GarlaTro.UI.Windows;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Docking.Contracts;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal sealed class DockingManagerController : IDockingManagerController
    {
        /// <summary>
        /// The property name is taken from an expression, so the check in
        /// OnLayoutRootPropertyChanged stays tied to ILayoutRoot.ActiveContent.
        /// </summary>
        private static readonly string ActiveContentPropertyName = ExpressionExtensions.GetParameterName<ILayoutRoot, ILayoutAnchorable>(
            root => root.ActiveContent);

        private readonly TaskScheduler _uiTaskScheduler;
        private readonly bool _enableAvalonDockHook;
        private readonly IDockingManager _dockingManager;
        private IDisposable _focusManagement;

        /// <summary>
        /// Keyed by window handle; Dictionary.Add throws if the same handle is registered twice.
        /// </summary>
        private readonly Dictionary<IntPtr, IDockingAreaManager> _windowToWindowAreaManger = new Dictionary<IntPtr, IDockingAreaManager>();

        public DockingManagerController(IDockingManager dockingManager, TaskScheduler uiTaskScheduler, bool enableAvalonDockHook)
        {
            Guard.ArgumentIsNotNull(uiTaskScheduler, nameof(uiTaskScheduler));
            Guard.ArgumentIsNotNull(dockingManager, nameof(dockingManager));

            _dockingManager = dockingManager;
            _uiTaskScheduler = uiTaskScheduler;
            _enableAvalonDockHook = enableAvalonDockHook;
        }

        public IDockingManager DockingManager => _dockingManager;

        public IDisposable RegisterDropTargetArea(IWindow windowElement, IDockingAreaManager dockingAreaManager)
        {
            var dockingManagerAnchor = new CompositeDisposable();

            // Only the first registration attaches the layout handler, so it is added once no
            // matter how many windows register.
            if (_windowToWindowAreaManger.Count == 0)
            {
                if (_enableAvalonDockHook)
                {
                    // Held by the controller, so the focus management is disposed only when the
                    // last window unregisters.
                    _focusManagement = FocusElementManager.SetupFocusManagement(_dockingManager);
                }

                _dockingManager.Layout.PropertyChanged += OnLayoutRootPropertyChanged;
            }

            _windowToWindowAreaManger.Add(windowElement.Handle, dockingAreaManager);
            // The anchor collects the docking manager's drop-target registration, so the cleanup
            // below releases it with one Dispose call.
            dockingManagerAnchor.Add(_dockingManager.RegisterDropTargetArea(dockingAreaManager.WindowElementLayoutModel, windowElement));

            // Cleanup is built as an unstarted task so that disposal can run it on the UI task
            // scheduler; Wait then blocks until it has finished and rethrows any failure.
            var destroyTask = new Task(() =>
            {
                dockingManagerAnchor.Dispose();
                _windowToWindowAreaManger.Remove(windowElement.Handle);

                // When the last window has unregistered, the layout handler is detached and focus
                // management is disposed and cleared, so the next first registration sets them up
                // again.
                if (_windowToWindowAreaManger.Count == 0)
                {
                    _dockingManager.Layout.PropertyChanged -= OnLayoutRootPropertyChanged;
                    _focusManagement?.Dispose();
                    _focusManagement = null;
                }
            });

            return Disposable.Create(() =>
            {
                destroyTask.RunSynchronously(_uiTaskScheduler);
                destroyTask.Wait();
            });
        }

        public Task CompleteComponentDropToWindow(IntPtr windowHandle, IEnumerable<UiComponentDockingLayoutElement> componentsToDrop)
        {
            if (_windowToWindowAreaManger.TryGetValue(windowHandle, out var dockingAreaManager))
            {
                return dockingAreaManager.AcceptDroppedComponent(componentsToDrop);
            }
            throw new InvalidOperationException($"There is no docking are registration associated with window handle [{windowHandle}]");
        }

        public void AttachDrag(IntPtr windowHandle)
        {
            if (_windowToWindowAreaManger.TryGetValue(windowHandle, out var dockingAreaManager))
            {
                dockingAreaManager.AttachDrag();
                return;
            }

            throw new InvalidOperationException($"There is no docking are registration associated with window handle [{windowHandle}]");
        }

        public void CollectGarbage()
        {
            // Cleans up the shared layout; DropTo calls it after moving a panel into another
            // window.
            _dockingManager.Layout.CollectGarbage();
        }

        private void OnLayoutRootPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to ActiveContent are handled; other property changes on the layout root
            // are ignored.
            if (e.PropertyName == ActiveContentPropertyName)
            {
                OnLayoutRootActiveContentChanged(_dockingManager.Layout.ActiveContent);
            }
        }

        private void OnLayoutRootActiveContentChanged(ILayoutAnchorable activeContent)
        {
            // A null active content is ignored, so each area keeps the element it last recorded.
            if (activeContent == null)
            {
                return;
            }

            var windowElement = _dockingManager.GetWindowForElement(activeContent);
            // Elements with no window, or in a window that has no registration here, are ignored.
            if (windowElement != null && _windowToWindowAreaManger.TryGetValue(windowElement.Handle, out var dockingAreaManger))
            {
                dockingAreaManger.OnWindowElementActivated(activeContent);
            }
        }
    }
}
