/*
 * Connects one window's docking area to its component registry and to the shared docking manager
 * controller. Component lifecycle, state and pane requests are handed straight to the registry. A
 * window drag runs through a drag service that OnWindowDragging creates on the first move, and
 * that OnExitSizeMove (drop) or OnAbortSizeMove (abort) later releases. The manager also remembers
 * the last anchorable activated in this area and watches its Closed event, so that
 * UpdateActiveContent can put activation back inside this area. AttachDrag only sets a flag, which
 * the next OnWindowActivated consumes to place the window under the mouse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.WinAPI;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Docking.Contracts;
using Xceed.Wpf.AvalonDock.Layout;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Windows;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal sealed class DockingAreaManager : IDockingAreaManager
    {
        /// <summary>
        /// Holds the action that unsubscribes the Closed handler from the last activated element;
        /// assigning a new one disposes the previous one, so only one such handler is attached at a
        /// time.
        /// </summary>
        private readonly SerialDisposable _activeWindowSubscription = new SerialDisposable();
        private readonly IDockingManagerController _dockingManagerController;
        private readonly IWindow _windowElement;
        private readonly IDockingAreaUiComponentElementRegistry _dockingAreaUiComponentElementRegistry;
        private readonly IGroupingWindowComponentPart _groupingWindowComponentPart;
        private readonly IWindowsApi _windowsApi;
        private readonly IFactory<IDockingManager, IWindow, IDragService> _dragServiceFactory;

        /// <summary>
        /// Non-null only while a window drag is in progress; it is created on the first
        /// OnWindowDragging and cleared by OnExitSizeMove or OnAbortSizeMove.
        /// </summary>
        private IDragService _dragService;
        /// <summary>
        /// Fallback target for UpdateActiveContent when the layout root's active content lies
        /// outside this area.
        /// </summary>
        private ILayoutAnchorable _lastActiveWindowElement;
        /// <summary>
        /// One-shot flag: set by AttachDrag and reset by the next OnWindowActivated.
        /// </summary>
        private bool _shouldAttachDrag;

        public DockingAreaManager(
            IDockingManagerController dockingManagerController,
            IWindow windowElement,
            IDockingAreaUiComponentElementRegistry dockingAreaUiComponentElementRegistry,
            IGroupingWindowComponentPart groupingWindowComponentPart,
            IWindowsApi windowsApi,
            IFactory<IDockingManager, IWindow, IDragService> dragServiceFactory,
            ITabRegionPaneViewModel tabRegionPaneViewModel,
            IMouseWrapper mouseWrapper)
        {
            // Every dependency is required; a null argument fails here, before any field is
            // assigned.
            Guard.ArgumentIsNotNull(dockingManagerController, nameof(dockingManagerController));
            Guard.ArgumentIsNotNull(windowElement, nameof(windowElement));
            Guard.ArgumentIsNotNull(dockingAreaUiComponentElementRegistry, nameof(dockingAreaUiComponentElementRegistry));
            Guard.ArgumentIsNotNull(groupingWindowComponentPart, nameof(groupingWindowComponentPart));
            Guard.ArgumentIsNotNull(windowsApi, nameof(windowsApi));
            Guard.ArgumentIsNotNull(dragServiceFactory, nameof(dragServiceFactory));
            Guard.ArgumentIsNotNull(tabRegionPaneViewModel, nameof(tabRegionPaneViewModel));
            Guard.ArgumentIsNotNull(mouseWrapper, nameof(mouseWrapper));

            _dockingManagerController = dockingManagerController;
            _windowElement = windowElement;
            _dockingAreaUiComponentElementRegistry = dockingAreaUiComponentElementRegistry;
            _groupingWindowComponentPart = groupingWindowComponentPart;
            _windowsApi = windowsApi;
            _dragServiceFactory = dragServiceFactory;
            TabRegionPaneViewModel = tabRegionPaneViewModel;
            _mouseWrapper = mouseWrapper;
        }

        public ITabRegionPaneViewModel TabRegionPaneViewModel { get; }
        public ILayoutElement WindowElementLayoutModel => _dockingAreaUiComponentElementRegistry.DockingAreaRootLayoutModel;

        public Task<DockingAreaStateV2> GetStateAsync()
        {
            return _dockingAreaUiComponentElementRegistry.GetStateAsync();
        }

        public Task SetStateAsync(DockingAreaStateV2 state)
        {
            return _dockingAreaUiComponentElementRegistry.SetStateAsync(state);
        }

        public Task<UiKey> CreateTabsPane(OpenNewAreaRequest request)
        {
            return _dockingAreaUiComponentElementRegistry.CreateTabsPane(request);
        }

        /// <summary>
        /// Nothing happens on add; insertion waits for OnComponentInitialized, when the content
        /// part can be queried.
        /// </summary>
        public Task OnComponentAdded(IUiComponent uiComponent)
        {
            return ThreadingExtensions.TrueTask;
        }

        public Task OnComponentInitialized(IUiComponent uiComponent)
        {

            // Only components that expose an IContentComponentPart are inserted into the registry;
            // any other component completes at once and stays out of the layout.
            if (uiComponent.TryGetController<IContentComponentPart>(out var content))
            {
                return _dockingAreaUiComponentElementRegistry.InsertItem(uiComponent, content);
            }

            return ThreadingExtensions.TrueTask;
        }

        public Task OnComponentRemoved(IUiComponent uiComponent)
        {
            return _dockingAreaUiComponentElementRegistry.RemoveItem(uiComponent);
        }

        public void AttachDrag()
        {
            _shouldAttachDrag = true;
        }

        public Task AcceptDroppedComponent(IEnumerable<UiComponentDockingLayoutElement> componentsToDrop)
        {
            // The first dropped element that is already active becomes the last active element
            // before the registry accepts the drop, so later activation restores can fall back to
            // it; when none is active, the previous fallback stays in place.
            var selectedLayout = componentsToDrop.Select(x => x.ComponentLayoutElement).FirstOrDefault(x => x.IsActive);
            if (selectedLayout != null)
            {
                OnWindowElementActivated(selectedLayout);
            }

            return _dockingAreaUiComponentElementRegistry.AcceptDroppedComponent(componentsToDrop);
        }

        public void OnWindowElementActivated(ILayoutAnchorable activeContent)
        {
            _lastActiveWindowElement = activeContent;
            // Assigning the new disposable first detaches the handler from the previous element,
            // even when it is the same element, so activating one element twice still leaves a
            // single Closed handler.
            _activeWindowSubscription.Disposable = Disposable.Create(
                () => { activeContent.Closed -= LastActiveWindowElementOnClosed; });
            activeContent.Closed += LastActiveWindowElementOnClosed;
        }

        public void OnWindowActivated(Point screenDeviceMousePosition, Rect screenDeviceWindowRect, Rect windowRectInLogicalUnits)
        {
            // Activation is settled first, and pane bounds are then refreshed from the window's
            // rectangle in logical units.
            UpdateActiveContent();

            _dockingAreaUiComponentElementRegistry.DockingAreaRootLayoutModel.UpdatePositionAndSizeOfPanes(windowRectInLogicalUnits);

            if (_shouldAttachDrag)
            {
                // The flag is cleared before the window is moved, so the repositioning happens
                // once per AttachDrag call.
                _shouldAttachDrag = false;
                // Centres the window horizontally on the cursor and puts its top 10 units above
                // it; for example, a mouse at (500, 300) and a width of 400 give (300, 290).
                var desiredWindowLocation = GetWindowDesiredLocationUnderMouse(screenDeviceMousePosition, screenDeviceWindowRect.Width);
                _windowsApi.SetWindowLocation(_windowElement.Handle, (int) desiredWindowLocation.X, (int) desiredWindowLocation.Y);
                // The window is moved under the cursor in every case, but the system-command
                // message and the button-up message are sent to its handle only while the left
                // mouse button is still pressed.
                if (_mouseWrapper.LeftButton == MouseButtonState.Pressed)
                {
                    _windowsApi.SendMessage(_windowElement.Handle, WindowsMessage.WM_SYSCOMMAND, new IntPtr(0xF012), IntPtr.Zero);
                    _windowsApi.SendMessage(_windowElement.Handle, WindowsMessage.WM_LBUTTONUP, IntPtr.Zero, IntPtr.Zero);
                }
            }
        }

        public void OnWindowDragging(Point screenDeviceMousePosition)
        {
            // A grouped window never starts a docking drag, so no drag service is created for it.
            if (_groupingWindowComponentPart.IsGrouped)
            {
                return;
            }

            // Only the first move of a drag settles activation, creates the drag service and
            // brings the window to front; every later move just forwards the mouse position.
            if (_dragService == null)
            {
                UpdateActiveContent();

                _dragService = _dragServiceFactory.Create(_dockingManagerController.DockingManager, _windowElement);
                _windowElement.BringToFront();
            }

            _dragService.UpdateMouseLocation(screenDeviceMousePosition);
        }

        public void OnEnterSize()
        {
        }

        public void OnExitSizeMove(Point screenPositionInLogicalUnits, Rect windowRectInLogicalUnits)
        {
            // Pane bounds are refreshed on every size/move end, whether or not a drag was in
            // progress.
            _dockingAreaUiComponentElementRegistry.DockingAreaRootLayoutModel.UpdatePositionAndSizeOfPanes(windowRectInLogicalUnits);

            if (_dragService != null)
            {
                // Drop yields null when nothing lies under the position; in either case the
                // service is cleared afterwards, so the next drag starts with a fresh one.
                var dropTarget = _dragService.Drop(screenPositionInLogicalUnits);
                if (dropTarget != null)
                {
                    DropTo(dropTarget.Model);
                }

                _dragService = null;
            }
        }

        public void DropTo(IDropTargetModel target)
        {
            // Components are detached before the root panel is moved into the target; the detached
            // set is then handed to the area manager registered for the target's host window, and
            // the controller throws if that handle has no registration.
            var droppedContent = _dockingAreaUiComponentElementRegistry.DetachContainedComponents();

            target.Drop(_dockingAreaUiComponentElementRegistry.DockingAreaRootLayoutModel.RootPanel);
            _dockingManagerController.CollectGarbage();
            _dockingManagerController.CompleteComponentDropToWindow(target.Host.Handle, droppedContent);
        }

        public void OnAbortSizeMove()
        {
            if (_dragService != null)
            {
                // Aborting also clears the service, so a later move starts a new drag instead of
                // resuming this one.
                _dragService.Abort();
                _dragService = null;
            }
        }

        public void Dispose()
        {
            // Disposing the serial disposable runs the stored unsubscribe action, which removes
            // the Closed handler from the last active element.
            _lastActiveWindowElement = null;
            _activeWindowSubscription.Dispose();
        }

        private void LastActiveWindowElementOnClosed(object sender, EventArgs e)
        {
            var root = _dockingAreaUiComponentElementRegistry.DockingAreaRootLayoutModel.Root;
            // Activation is restored only when closing left the whole layout root without active
            // content; otherwise whatever else became active is kept.
            if (root != null && root.ActiveContent == null)
            {
                UpdateActiveContent();
            }
        }

        private void UpdateActiveContent()
        {
            // An empty registry has no panes to activate, so the method exits before reaching the
            // layout root.
            if (_dockingAreaUiComponentElementRegistry.IsEmpty())
            {
                return;
            }

            var activeContent = _dockingAreaUiComponentElementRegistry.DockingAreaRootLayoutModel.Root.ActiveContent;
            // Nothing changes when the active content already belongs to this area; otherwise the
            // remembered element wins, and failing that the selected content of the first
            // anchorable pane that has children and a selection.
            if (!IsElementInCurrentDockableArea(activeContent))
            {
                if (IsElementInCurrentDockableArea(_lastActiveWindowElement))
                {
                    _lastActiveWindowElement.IsActive = true;
                }
                else
                {
                    var descendents = _dockingAreaUiComponentElementRegistry.DockingAreaRootLayoutModel.Descendents().OfType<LayoutAnchorablePane>();
                    var firstPane = descendents.First(p => p.ChildrenCount > 0 && p.SelectedContent != null);
                    firstPane.SelectedContent.IsActive = true;
                }
            }
        }

        private bool IsElementInCurrentDockableArea(ILayoutElement element)
        {
            // An element belongs here when its floating window root is this area's root layout
            // model; null never belongs.
            return element != null && element.GetFloatingWindowRoot() == _dockingAreaUiComponentElementRegistry.DockingAreaRootLayoutModel;
        }

        private Point GetWindowDesiredLocationUnderMouse(Point mousePosition, double windowWidth)
        {
            return new Point(mousePosition.X - (windowWidth / 2), mousePosition.Y - 10);
        }

        /// <summary>
        /// Read in OnWindowActivated to check whether the left button is still pressed.
        /// </summary>
        private readonly IMouseWrapper _mouseWrapper;
    }
}
