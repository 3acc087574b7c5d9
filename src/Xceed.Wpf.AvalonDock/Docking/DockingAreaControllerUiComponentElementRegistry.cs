/*
 * Keeps one floating docking area's layout model in step with the UI components shown in it. It
 * holds two sets of two-way maps: one between components and their tab layout items, and one
 * between region keys and the panes that host those regions. InsertItem and AcceptDroppedComponent
 * add tabs and panes, wiring pane commands to controllers resolved from the UI repository.
 * RemoveItem and DetachContainedComponents undo that work, and a pane drops its region mapping
 * when its last child leaves. Saved state is applied to the layout first; the restored tabs, and
 * tabs made by CreateTabsPane, wait in _regionToComponentFromLayout until InsertItem claims them
 * by component key. Layout work runs through the UI task factory, and region moves after a drop
 * run on the background scheduler.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Threading;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Layout;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Modularity.ComponentParts;
using Xceed.Wpf.AvalonDock.Docking.Contracts;
using Xceed.Wpf.AvalonDock.Layout;
using System.Threading.Tasks;

namespace Xceed.Wpf.AvalonDock.Docking
{
    /// <summary>
    /// Also acts as the state originator for the area, so its pane layout and the keys of its
    /// serializable components can be saved and restored as a DockingAreaStateV2.
    /// </summary>
    internal sealed class DockingAreaControllerUiComponentElementRegistry : IDockingAreaUiComponentElementRegistry, IStateOriginator<DockingAreaStateV2>
    {
        private static readonly Common.Logging.ILog Log = Common.Logging.LogManager.GetLogger<DockingAreaControllerUiComponentElementRegistry>();

        /// <summary>
        /// Component to tab mapping; its keys are the set of contained components. Each value is a
        /// subscription object that is disposed when the component is removed or detached.
        /// </summary>
        private readonly ConcurrentDictionary<IUiComponent, LayoutAnchorableComponentSubscription> _componentToLayout = new ConcurrentDictionary<IUiComponent, LayoutAnchorableComponentSubscription>();
        /// <summary>
        /// Reverse of _componentToLayout, keyed by layout item. Drop-out lookups, IsEmpty and
        /// IsTheOnlyComponentInsideWindow read this map.
        /// </summary>
        private readonly ConcurrentDictionary<LayoutAnchorable, IUiComponent> _layoutToComponent = new ConcurrentDictionary<LayoutAnchorable, IUiComponent>();
        /// <summary>
        /// Region key to the pane hosting that region. It is plain, unlocked and kept in step with
        /// _tabControlToRegion by RegisterTabControlRegion and PaneChildrenCollectionChanged.
        /// </summary>
        private readonly Dictionary<UiKey, LayoutAnchorablePane> _regionToTabControl = new Dictionary<UiKey, LayoutAnchorablePane>();
        /// <summary>
        /// Reverse of _regionToTabControl. Pane command handlers check it to ignore requests for a
        /// pane that is no longer registered.
        /// </summary>
        private readonly Dictionary<LayoutAnchorablePane, UiKey> _tabControlToRegion = new Dictionary<LayoutAnchorablePane, UiKey>();
        /// <summary>
        /// Layout items that already exist in the tree, either restored from saved state or made by
        /// CreateTabsPane, keyed by component key. InsertItem claims each one once and removes its
        /// entry.
        /// </summary>
        private readonly Dictionary<UiKey, LayoutAnchorable> _regionToComponentFromLayout = new Dictionary<UiKey, LayoutAnchorable>();
        private readonly IUiRepository _uiRepository;
        private readonly IDockingManagerController _dockingManagerController;
        private readonly IDockingManagerWindowContentLayoutSerializer _windowLayoutSerializer;
        private readonly IDropOutManager _dropOutManager;
        private readonly UiKey _windowRegionKey;
        private readonly TaskFactory _uiTaskFactory;
        private readonly TaskScheduler _backgroundTaskScheduler;
        private readonly bool _areGesturesEnabled;
        /// <summary>
        /// Root of this area's layout tree. All panes of the area live under its RootPanel pane
        /// group.
        /// </summary>
        private readonly LayoutAnchorableFloatingWindow _dockingAreaRootLayoutModel;

        public IDockingAreaRootLayoutElement DockingAreaRootLayoutModel => _dockingAreaRootLayoutModel;

        public DockingAreaControllerUiComponentElementRegistry(IUiRepository uiRepository,
            IDockingManagerController dockingManagerController,
            IDockingManagerWindowContentLayoutSerializer windowLayoutSerializer,
            IFactory<IDockingAreaUiComponentElementRegistry, IDropOutManager> dropOutManagerFactory,
            UiKey windowRegionKey,
            TaskFactory uiTaskFactory,
            TaskScheduler backgroundTaskScheduler,
            bool areGesturesEnabled)
        {
            Guard.ArgumentIsNotNull(windowLayoutSerializer, nameof(windowLayoutSerializer));
            Guard.ArgumentIsNotNull(dockingManagerController, nameof(dockingManagerController));
            Guard.ArgumentIsNotNull(dropOutManagerFactory, nameof(dropOutManagerFactory));
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, nameof(backgroundTaskScheduler));
            Guard.ArgumentIsNotNull(uiRepository, nameof(uiRepository));
            Guard.ArgumentIsNotNull(uiTaskFactory, nameof(uiTaskFactory));
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, nameof(backgroundTaskScheduler));

            _uiRepository = uiRepository;
            _dockingManagerController = dockingManagerController;
            _windowLayoutSerializer = windowLayoutSerializer;
            _windowRegionKey = windowRegionKey;
            _uiTaskFactory = uiTaskFactory;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _areGesturesEnabled = areGesturesEnabled;

            // The root gets an empty pane group so that InsertItem can append new panes to
            // RootPanel.Children and the serializer has a panel to read and write.
            _dockingAreaRootLayoutModel =
                new LayoutAnchorableFloatingWindow(dockingManagerController.DockingManager)
                {
                    RootPanel = new LayoutAnchorablePaneGroup(),
                };

            // The drop-out manager receives this registry. It is later handed to every pane and
            // tab that gets registered.
            _dropOutManager = dropOutManagerFactory.Create(this);
        }

        public Task<DockingAreaStateV2> GetStateAsync()
        {
            // Runs on the UI task factory because it reads the layout model. The state records
            // only components whose content serializer part reports support. SetModelStateAsync
            // later closes any restored tab whose key is missing from that list.
            return _uiTaskFactory.StartNew(() =>
            {
                var serializableContainedComponentIds = new List<UiKey>(_componentToLayout.Count);
                foreach (var uiComponent in _componentToLayout.Keys)
                {
                    IContentSerializerPart contentSerializer;
                    if (uiComponent.TryGetController(out contentSerializer) && contentSerializer.IsContentSerializationSupported)
                        serializableContainedComponentIds.Add(uiComponent.ComponentKey);
                }

                return new DockingAreaStateV2(
                    _windowLayoutSerializer.GetStateV2(_dockingAreaRootLayoutModel.RootPanel),
                    serializableContainedComponentIds.ToArray());
            });
        }

        public Task SetStateAsync(DockingAreaStateV2 state)
        {
            // Restoring state only rebuilds the layout. Components are attached later, one by one,
            // through InsertItem.
            return SetModelStateAsync(state);
        }

        public Task InsertItem(IUiComponent insertedComponent, object content)
        {
            // Inserting a component that is already registered does nothing and returns a
            // completed task. The check runs on the caller's thread, before any UI work.
            if (_componentToLayout.ContainsKey(insertedComponent))
                return ThreadingExtensions.TrueTask;

            return _uiTaskFactory.StartNew(
                () =>
                    {
                        LayoutAnchorablePane containingPane;

                        LayoutAnchorable tabLayoutItem;
                        // A layout item restored from state for this component key is reused and
                        // already sits in a pane. Its entry is removed so it can be claimed only
                        // once.
                        bool restoredFromState = _regionToComponentFromLayout.TryGetValue(insertedComponent.ComponentKey, out tabLayoutItem);
                        if (!restoredFromState)
                        {
                            // ContentId is the component key as a string. SetModelStateAsync and
                            // CreateTabsPane match items back to components through it, using
                            // UiKey.Create(item.ContentId).
                            tabLayoutItem = new LayoutAnchorable(_areGesturesEnabled)
                            {
                                ContentId = insertedComponent.ComponentKey.ToString()
                            };
                        }
                        else
                            _regionToComponentFromLayout.Remove(insertedComponent.ComponentKey);

                        tabLayoutItem.Content = content;

                        // Pane setup and command wiring happen only the first time a region is
                        // seen. Later components of an already registered region go straight to
                        // that region's pane.
                        if (!_regionToTabControl.TryGetValue(insertedComponent.RegionKey, out containingPane))
                        {
                            // A restored item brings its own parent pane, which is adopted for the
                            // region. A new item has no parent, so a fresh pane is created below.
                            containingPane = (LayoutAnchorablePane)tabLayoutItem.Parent;

                            IAddTabCommandComponentController insertedCommandComponentController;

                            // The lookup result is not checked; the null test below is what skips
                            // regions that have no such controller.
                            _uiRepository.TryResolveController(
                                insertedComponent.RegionKey, out insertedCommandComponentController);

                            if (containingPane == null)
                            {
                                containingPane = new LayoutAnchorablePane();

                                _dockingAreaRootLayoutModel.RootPanel.Children.Add(containingPane);
                            }

                            // Copies the command and the current ribbon-loaded flag. It then
                            // follows flag changes until the controller is destroyed, at which
                            // point the handler is detached.
                            if (insertedCommandComponentController != null)
                            {
                                containingPane.AddTabCommand = insertedCommandComponentController.AddTabCommand;
                                containingPane.IsRibbonWindowLoaded = insertedCommandComponentController.IsRibbonWindowLoaded;

                                Action<bool> onIsRibbonWindowLoadedChanged =
                                    isRibbonWindowLoaded =>
                                        {
                                            containingPane.IsRibbonWindowLoaded = isRibbonWindowLoaded;
                                        };

                                insertedCommandComponentController.IsRibbonWindowLoadedChanged +=
                                    onIsRibbonWindowLoadedChanged;

                                insertedCommandComponentController.WhenDestroyed(
                                    () =>
                                        {
                                            insertedCommandComponentController.IsRibbonWindowLoadedChanged -=
                                                onIsRibbonWindowLoadedChanged;
                                        });
                            }

                            IMagnetoWindowComponentController magnetoWindowComponentController;

                            _uiRepository.TryResolveController(insertedComponent.RegionKey, out magnetoWindowComponentController);

                            if (magnetoWindowComponentController != null)
                            {
                                // Pushes each value from the app-launch sink into the pane. The
                                // subscription is disposed when the controller is destroyed.
                                IDisposable appLaunchEnabledSubscription = magnetoWindowComponentController.IsAppLaunchEnabledSink
                                    .Subscribe(enabled => containingPane.IsAppLaunchEnabled = enabled);
                                magnetoWindowComponentController.WhenDestroyed(() => appLaunchEnabledSubscription.Dispose());
                            }

                            IWindowNavigationStatusController windowNavigationStatusController;

                            _uiRepository.TryResolveController(insertedComponent.RegionKey, out windowNavigationStatusController);

                            if (windowNavigationStatusController != null)
                            {
                                // Starts from the current navigation flag, then follows change
                                // events until the controller is destroyed.
                                containingPane.IsNavigationEnabled = windowNavigationStatusController.IsWindowNavigationEnabled;

                                Action<bool> onIsNavigationEnabledChanged =
                                    isNavigationEnabled =>
                                    {
                                        containingPane.IsNavigationEnabled = isNavigationEnabled;
                                    };

                                windowNavigationStatusController.IsWindowNavigationStatusChanged +=
                                    onIsNavigationEnabledChanged;

                                windowNavigationStatusController.WhenDestroyed(
                                    () =>
                                    {
                                        windowNavigationStatusController.IsWindowNavigationStatusChanged -=
                                            onIsNavigationEnabledChanged;
                                    });
                            }

                            IActivateTabCommandComponentController activateTabCommandComponentController;

                            _uiRepository.TryResolveController(insertedComponent.RegionKey, out activateTabCommandComponentController);

                            if (activateTabCommandComponentController != null)
                            {
                                containingPane.ActivateNextTabCommand = activateTabCommandComponentController.ActivateNextTabCommand;
                                containingPane.ActivatePreviousTabCommand = activateTabCommandComponentController.ActivatePreviousTabCommand;

                                // Cycles forward with wrap-around. With 3 children, index 0 goes
                                // to 1, and index 2 goes back to 0. A pane that has left
                                // _tabControlToRegion, because it was emptied or detached, ignores
                                // the request.
                                Action onActivateNextTabRequested =
                                    () =>
                                    {
                                        if (!_tabControlToRegion.ContainsKey(containingPane))
                                            return;

                                        if (containingPane.SelectedContentIndex != containingPane.ChildrenCount - 1)
                                            ++containingPane.SelectedContentIndex;
                                        else
                                            containingPane.SelectedContentIndex = 0;

                                        // Marking the newly selected tab active moves activation
                                        // along with the selection.
                                        containingPane.SelectedContent.IsActive = true;
                                    };

                                // Cycles backward with wrap-around. With 3 children, index 1 goes
                                // to 0, and index 0 goes to 2.
                                Action onActivatePreviousTabRequested =
                                    () =>
                                    {
                                        if (!_tabControlToRegion.ContainsKey(containingPane))
                                            return;

                                        if (containingPane.SelectedContentIndex != 0)
                                            --containingPane.SelectedContentIndex;
                                        else
                                            containingPane.SelectedContentIndex = containingPane.ChildrenCount - 1;

                                        containingPane.SelectedContent.IsActive = true;
                                    };

                                activateTabCommandComponentController.RequestNextTabActivation
                                    += onActivateNextTabRequested;

                                activateTabCommandComponentController.RequestPreviousTabActivation
                                    += onActivatePreviousTabRequested;

                                activateTabCommandComponentController.WhenDestroyed(
                                    () =>
                                    {
                                        activateTabCommandComponentController.RequestNextTabActivation
                                            -= onActivateNextTabRequested;

                                        activateTabCommandComponentController.RequestPreviousTabActivation
                                            -= onActivatePreviousTabRequested;
                                    });
                            }

                            IShareCurrentTabController shareCurrentTabController;

                            _uiRepository.TryResolveController(insertedComponent.RegionKey, out shareCurrentTabController);

                            if (shareCurrentTabController != null)
                            {
                                containingPane.ShareCurrentTabCommand = shareCurrentTabController.ShareCurrentTabCommand;
                            }

                            ICloseTabController closeTabController;

                            _uiRepository.TryResolveController(insertedComponent.RegionKey, out closeTabController);

                            if (closeTabController != null)
                            {
                                containingPane.CloseTabCommand = closeTabController.CloseTabCommand;

                                Action onCloseTabRequested =
                                    () =>
                                    {
                                        if (!_tabControlToRegion.ContainsKey(containingPane))
                                            return;

                                        // Closes only when the selected tab is the active one.
                                        // Otherwise the keyboard request is ignored for this pane.
                                        if (containingPane.SelectedContent.IsActive)
                                        {
                                            Log.Info("Keyboard request Control+F4, closing tab");
                                            containingPane.SelectedContent.CloseTabCommand.Execute(null);
                                        }
                                    };

                                closeTabController.RequestCloseTab += onCloseTabRequested;

                                closeTabController.WhenDestroyed(
                                    () =>
                                        {
                                            closeTabController.RequestCloseTab -=
                                                onCloseTabRequested;
                                        });
                            }

                            // Registration also subscribes the pane to children changes, so the
                            // region mapping is dropped once the pane becomes empty.
                            RegisterTabControlRegion(insertedComponent.RegionKey, containingPane);
                        }

                        // Only parentless, new items are added. A restored item stays in the pane
                        // it was restored into, even when the region already maps to a different
                        // pane.
                        if (tabLayoutItem.Parent == null)
                            containingPane.Children.Add(tabLayoutItem);

                        // Only new tabs are activated; restored tabs keep the activation and
                        // selection that came from the saved layout.
                        if (!restoredFromState)
                            tabLayoutItem.IsActive = true;

                        // Assigned on every insert, including into panes that already existed.
                        containingPane.DropOutManager = _dropOutManager;

                        // The component maps are filled last, after the item is in the layout.
                        RegisterComponentLayout(insertedComponent, tabLayoutItem);
                    });
        }

        public Task RemoveItem(IUiComponent componentToRemove)
        {
            LayoutAnchorableComponentSubscription removed;
            // Unknown components give a completed task. The maps are updated on the caller's
            // thread, so IsEmpty and a repeated InsertItem see the removal at once, while the
            // layout change waits for the UI task.
            if (!_componentToLayout.TryRemove(componentToRemove, out removed))
                return ThreadingExtensions.TrueTask;

            _layoutToComponent.TryRemove(removed.DockingLayoutElement.ComponentLayoutElement, out componentToRemove);

            return _uiTaskFactory.StartNew(
                () =>
                {
                    // Disposes the component's subscription before the tab is closed.
                    removed.Dispose();

                    var containingPane = (LayoutAnchorablePane) removed.DockingLayoutElement.ComponentLayoutElement.Parent;
                    // An item that no longer has a parent pane has already left the layout, so
                    // there is nothing to close.
                    if (containingPane == null)
                        return;

                    // Skips closing when the pane is not registered in this area, for example
                    // after DetachContainedComponents has cleared the region maps.
                    if (!_tabControlToRegion.ContainsKey(containingPane))
                        return;

                    removed.DockingLayoutElement.ComponentLayoutElement.Close(CloseActionSource.Undefined);
                });
        }

        public IParentRegionController GetContainedComponentDropOutController(LayoutAnchorable componentContainerModel)
        {
            IParentRegionController parentRegionController;
            // Throws both when the item is not registered and when its component has no parent
            // region controller.
            if (!GetContainedComponent(componentContainerModel).TryGetController(out parentRegionController))
                throw new InvalidOperationException("Can not define element to drop out");

            return parentRegionController;
        }

        public IUiComponent GetContainedComponent(LayoutAnchorable componentContainerModel)
        {
            IUiComponent uiTab;
            if (!_layoutToComponent.TryGetValue(componentContainerModel, out uiTab))
                throw new InvalidOperationException("Can not define element to drop out");

            return uiTab;
        }

        public bool IsTheOnlyComponentInsideWindow(LayoutAnchorable layoutModel)
        {
            ICollection<LayoutAnchorable> components = _layoutToComponent.Keys;
            // True only when exactly one item is registered and it is the given one.
            return components.Count == 1 && components.SingleOrDefault() == layoutModel;
        }

        public bool IsEmpty()
        {
            return _layoutToComponent.Count == 0;
        }

        public void CloseLayoutAnchorable(LayoutAnchorable element, CloseActionSource actionSource = CloseActionSource.Undefined)
        {
            element.Close(actionSource);
        }

        public IEnumerable<UiComponentDockingLayoutElement> DetachContainedComponents()
        {
            // Hands each component over together with its layout item, which stays where it is in
            // the layout tree. Only the subscriptions are disposed here.
            var detached = new List<UiComponentDockingLayoutElement>(_componentToLayout.Count);
            foreach (var pair in _componentToLayout)
            {
                detached.Add(new UiComponentDockingLayoutElement(pair.Key, pair.Value.DockingLayoutElement.ComponentLayoutElement));
                pair.Value.Dispose();
            }

            // Clears all four maps on the caller's thread but leaves _regionToComponentFromLayout
            // as it is. Panes stay subscribed to PaneChildrenCollectionChanged; once one empties,
            // the handler finds no region entry and only unsubscribes.
            _componentToLayout.Clear();
            _layoutToComponent.Clear();
            _regionToTabControl.Clear();
            _tabControlToRegion.Clear();

            return detached;
        }

        private UiKey? GetDroppedWindowKey(IEnumerable<UiComponentDockingLayoutElement> droppedComponents)
        {
            // Groups dropped components by source pane and reads the window key from the first
            // component of each group. Two panes from the same window give one distinct key. The
            // Guard fails when that component has no window controller.
            UiKey[] windowIds = droppedComponents.GroupBy(c => c.ComponentLayoutElement.Parent).Select(
                r =>
                    {
                        IMagnetoWindowComponentController magnetoWindowController;
                        Guard.IsTrue(r.First().UiComponent.TryGetController(out magnetoWindowController), "Cannot find magnetoWindow");

                        return magnetoWindowController.ComponentKey;
                    }).Distinct().ToArray();

            // When the drop spans several windows, the first key is used.
            if (windowIds.Length > 1)
            {
                Log.WarnFormat("Trying to drop more than one window. WindowIds: {0}", string.Join(",", windowIds));
                Log.Info("Taking first one");

                return windowIds.First();
            }

            // This happens only when no components were dropped.
            if (windowIds.Length == 0)
            {
                Log.Warn("Cannot find dropped window");
                return null;
            }

            return windowIds.First();
        }

        public Task AcceptDroppedComponent(IEnumerable<UiComponentDockingLayoutElement> droppedComponents)
        {
            // Snapshot of the panes already in this area before the drop is processed. An
            // unregistered pane found in this set was created by dragging into the area.
            var areaPanes = new HashSet<LayoutAnchorablePane>(Xceed.Wpf.AvalonDock.Layout.Extensions.Descendents(_dockingAreaRootLayoutModel).OfType<LayoutAnchorablePane>());
            // Region moves are queued through this continuation on the background scheduler rather
            // than run on the UI thread.
            var continuation = new TaskContinuation(_backgroundTaskScheduler);
            var moveTasks = new List<Task<UiKey>>();

            // Materialized so the input is enumerated once, even though it is grouped twice.
            var toAccept = droppedComponents.ToArray();

            UiKey? sourceWindowKey = GetDroppedWindowKey(toAccept);
            UiKey[] tabIds = null;

            if (sourceWindowKey.HasValue)
            {
                IMagnetoWindowComponentController sourceMagnetoWindowController;
                // The source window's tab ids are captured before any move, then passed to
                // OnWindowDropIn once the moves finish.
                if (_uiRepository.TryResolveController(sourceWindowKey.Value, out sourceMagnetoWindowController))
                    tabIds = sourceMagnetoWindowController.TabIds.ToArray();
            }

            IMagnetoWindowComponentController magnetoWindowComponentController;
            // The target window's controller, if any, feeds app-launch flags to every dropped pane
            // below.
            _uiRepository.TryResolveController(_windowRegionKey, out magnetoWindowComponentController);

            foreach (var group in toAccept.GroupBy(c => c.ComponentLayoutElement.Parent))
            {
                // The dropped items' parent is assumed to be a LayoutAnchorablePane.
                var containingPane = (LayoutAnchorablePane) group.Key;
                containingPane.DropOutManager = _dropOutManager;

                if (magnetoWindowComponentController != null)
                {
                    IDisposable appLaunchEnabledSubscription = magnetoWindowComponentController.IsAppLaunchEnabledSink
                        .Subscribe(enabled => containingPane.IsAppLaunchEnabled = enabled);
                    magnetoWindowComponentController.WhenDestroyed(() => appLaunchEnabledSubscription.Dispose());
                }

                UiKey tabControlTragetRegionKey;
                // The pane already hosts a region of this area, so each component is re-registered
                // and moved into that region. A component without a parent region controller is
                // neither registered nor moved.
                if (_tabControlToRegion.TryGetValue(containingPane, out tabControlTragetRegionKey))
                {
                    foreach (var item in group)
                    {
                        IParentRegionController controller;

                        UiKey targetMoveRegionKey = tabControlTragetRegionKey;

                        if (item.UiComponent.TryGetController(out controller))
                        {
                            RegisterComponentLayout(item.UiComponent, item.ComponentLayoutElement);

                            moveTasks.Add(continuation.Continue(() => controller.MoveToRegion(targetMoveRegionKey)));
                        }
                    }
                }
                else if (areaPanes.Contains(containingPane))
                {
                    //this layoutPane was created during dragging (towards one of AvalonDock inside docking stuff)
                    //it's new and needs to be managed by the dock manager, so registered and activated 

                    UiKey uiKey =
                                   group.Select(x => x.UiComponent)
                                   .First()
                                   .RegionKey;
                    // The whole pane is registered under the region controller's own key and that
                    // region is moved into this window. If the controller cannot be resolved,
                    // nothing from the pane is registered.
                    IParentRegionController tabParentRegionController;
                    if (_uiRepository.TryResolveController(uiKey, out tabParentRegionController))
                    {
                        RegisterTabControlRegion(tabParentRegionController.ComponentKey, containingPane);
                        foreach (var item in group)
                        {
                            RegisterComponentLayout(item.UiComponent, item.ComponentLayoutElement);
                        }

                        moveTasks.Add(continuation.Continue(() => tabParentRegionController.MoveToRegion(_windowRegionKey)));
                    }
                }
            }

            // Panes that matched neither case only received the drop-out manager and the
            // app-launch subscription. With no moves, a completed task is returned.
            if (moveTasks.Count == 0)
                return ThreadingExtensions.TrueTask;

            // Chains on the last queued move. If AggregateExceptions over all moves returns an
            // exception, it is thrown and faults the returned task. Otherwise the component keyed
            // by the last move's result is brought to front and activated, and the target window
            // is told which window and tabs dropped in.
            return moveTasks[moveTasks.Count - 1].ContinueSynchronouslyWith(
                moveTask =>
                    {
                        AggregateException ae = moveTasks.AggregateExceptions();
                        if (ae != null)
                            throw ae;

                        IActivationController tabActivationController;
                        if (_uiRepository.TryResolveController(moveTask.Result, out tabActivationController))
                        {
                            tabActivationController.BringToFront();
                            tabActivationController.Activate();
                        }

                        IMagnetoWindowComponentController targetMagnetoWindowController;
                        if (_uiRepository.TryResolveController(_windowRegionKey, out targetMagnetoWindowController))
                        {
                            if (sourceWindowKey.HasValue)
                                targetMagnetoWindowController.OnWindowDropIn(sourceWindowKey.Value, tabIds);
                            else
                                Log.WarnFormat(
                                    "Trying to drop tabs without window. Ignoring toolbar drop-in notification. Target window id: {0}",
                                        _windowRegionKey);
                        }
                    },
                _backgroundTaskScheduler);
        }

        /// <summary>
        /// Indexer assignment replaces any earlier entry for the same component or item. The new
        /// subscription runs on the UI task scheduler.
        /// </summary>
        private void RegisterComponentLayout(IUiComponent insertedComponent, LayoutAnchorable tabLayoutItem)
        {
            tabLayoutItem.DropOutManager = _dropOutManager;

            _componentToLayout[insertedComponent] = new LayoutAnchorableComponentSubscription(insertedComponent, tabLayoutItem, _uiTaskFactory.Scheduler, new LayoutAnchorableFlashingDeterminator());
            _layoutToComponent[tabLayoutItem] = insertedComponent;
        }

        private void RegisterTabControlRegion(UiKey regionKey, LayoutAnchorablePane containingPane)
        {
            _regionToTabControl[regionKey] = containingPane;
            _tabControlToRegion[containingPane] = regionKey;
            // Paired with the unsubscribe in PaneChildrenCollectionChanged, which runs when the
            // pane becomes empty.
            containingPane.ChildrenCollectionChanged += PaneChildrenCollectionChanged;
            // The pane's DockableId becomes the region key, tying the pane in the layout to its
            // region.
            containingPane.DockableId = regionKey;
        }

        private void PaneChildrenCollectionChanged(object sender, EventArgs e)
        {
            var containingPane = (LayoutAnchorablePane) sender;
            // Only an emptied pane is handled. It unsubscribes, and if it was registered, its
            // region mapping is dropped and the docking manager controller is asked to collect
            // garbage, so the next insert for that region builds a new pane.
            if (containingPane.Children.Count == 0)
            {
                containingPane.ChildrenCollectionChanged -= PaneChildrenCollectionChanged;
                UiKey regionId;
                if (_tabControlToRegion.TryGetValue(containingPane, out regionId))
                {
                    _tabControlToRegion.Remove(containingPane);
                    _regionToTabControl.Remove(regionId);

                    _dockingManagerController.CollectGarbage();
                }
            }
        }

        private Task SetModelStateAsync(DockingAreaStateV2 state)
        {
            return _uiTaskFactory.StartNew(
                () =>
                {
                    // The saved pane layout is applied to the root panel before its items are
                    // sorted into kept and closed.
                    _windowLayoutSerializer.ApplyState(_dockingAreaRootLayoutModel.RootPanel, state.ScreenPartsHolder);

                    var idsOfItemsToStore = new HashSet<UiKey>(state.SerializeComponentKeys);
                    // ToList takes a copy first, because closing items changes the tree being
                    // enumerated.
                    foreach (LayoutAnchorable item in Xceed.Wpf.AvalonDock.Layout.Extensions.Descendents(_dockingAreaRootLayoutModel.RootPanel).OfType<LayoutAnchorable>().ToList())
                    {
                        var id = UiKey.Create(item.ContentId);
                        if (idsOfItemsToStore.Contains(id))
                            _regionToComponentFromLayout.Add(id, item);
                        else
                            item.CloseInternal();
                    }

                    _dockingManagerController.CollectGarbage();
                });
        }

        public Task<UiKey> CreateTabsPane(OpenNewAreaRequest request)
        {
            return _uiTaskFactory.StartNew(() =>
            {
                // Runs before the layout is touched, so an unknown target throws without changing
                // the tree.
                Orientation orientation = GetOrientation(request.Target);

                // Finds the pane that holds the tab named by RelativeTo. First throws when no such
                // tab exists. The pane's parent is assumed to be a pane group.
                LayoutAnchorablePane existingPane = (LayoutAnchorablePane)Xceed.Wpf.AvalonDock.Layout.Extensions.Descendents(_dockingAreaRootLayoutModel.RootPanel).OfType<LayoutAnchorable>()
                    .First(la => la.ContentId == request.RelativeTo.ToString()).Parent;
                LayoutAnchorablePaneGroup parentPaneGroup = (LayoutAnchorablePaneGroup)existingPane.Parent;

                UiKey paneKey = UiKey.Create();
                // The new tab's ContentId is the area id, which is how the InsertItem call for
                // that area later claims it.
                LayoutAnchorable layoutAnchorable = new LayoutAnchorable(_areGesturesEnabled)
                {
                    ContentId = request.Area.AreaId.ToString(),
                    Title = request.Area.Title,
                    IsTitleOverriden = request.Area.IsTitleOverriden,
                    IsActive = request.Area.IsActive,
                    IsSelected = request.Area.IsSelected
                };

                LayoutAnchorablePaneGroup newPaneGroup = new LayoutAnchorablePaneGroup()
                {
                    DockableId = UiKey.Create(),
                    Orientation = orientation,
                    DockWidth = new GridLength(1, GridUnitType.Star),
                    DockHeight = new GridLength(1, GridUnitType.Star),
                    Children =
                    {
                        new LayoutAnchorablePane(layoutAnchorable)
                        {
                            // The returned key identifies the pane that wraps the new tab.
                            DockableId = paneKey,

                            DockWidth = new GridLength(GetRelativeWidth(request.Target, request.RelativePercentage) / (parentPaneGroup.DockWidth.Value * 100), GridUnitType.Star),
                            DockHeight = new GridLength(GetRelativeHeight(request.Target, request.RelativePercentage) / (parentPaneGroup.DockHeight.Value * 100), GridUnitType.Star)
                        }
                    }
                };

                // No default case is needed, because GetOrientation has already thrown for any
                // other target.
                switch (request.Target)
                {
                    case NewAreaTarget.Left:
                        {
                            LayoutAnchorablePaneEx.InsertRelativeToPane(existingPane, newPaneGroup, Orientation.Horizontal, insertBefore: true);
                            break;
                        }
                    case NewAreaTarget.Top:
                        {
                            LayoutAnchorablePaneEx.InsertRelativeToPane(existingPane, newPaneGroup, Orientation.Vertical, insertBefore: true);
                            break;
                        }
                    case NewAreaTarget.Right:
                        {
                            LayoutAnchorablePaneEx.InsertRelativeToPane(existingPane, newPaneGroup, Orientation.Horizontal, insertBefore: false);
                            break;
                        }
                    case NewAreaTarget.Bottom:
                        {
                            LayoutAnchorablePaneEx.InsertRelativeToPane(existingPane, newPaneGroup, Orientation.Vertical, insertBefore: false);
                            break;
                        }
                }

                // Registered like a restored item, so the next InsertItem for this area id reuses
                // this tab instead of creating one.
                _regionToComponentFromLayout.Add(request.Area.AreaId, layoutAnchorable);
                _dockingManagerController.CollectGarbage();

                return paneKey;
            });
        }

        /// <summary>
        /// Returns a percentage on a 0 to 100 scale. Only vertical splits take the requested share;
        /// for the other axis the new pane gets the full 100.
        /// </summary>
        private static double GetRelativeHeight(NewAreaTarget target, int percentage)
        {
            switch (target)
            {
                case NewAreaTarget.Left:
                case NewAreaTarget.Right:
                    return 100;

                case NewAreaTarget.Top:
                case NewAreaTarget.Bottom:
                    return percentage;

                default:
                    return 100;
            }
        }

        /// <summary>
        /// Mirror of GetRelativeHeight: only horizontal splits take the requested share of the
        /// width.
        /// </summary>
        private double GetRelativeWidth(NewAreaTarget target, int percentage)
        {
            switch (target)
            {
                case NewAreaTarget.Left:
                case NewAreaTarget.Right:
                    return percentage;


                case NewAreaTarget.Top:
                case NewAreaTarget.Bottom:
                    return 100;

                default:
                    return 100;
            }
        }

        /// <summary>
        /// Left and Right split side by side; Top and Bottom split one above the other.
        /// </summary>
        private static Orientation GetOrientation(NewAreaTarget requestTarget)
        {
            switch (requestTarget)
            {
                case NewAreaTarget.Left:
                case NewAreaTarget.Right:
                    return Orientation.Horizontal;
                
                case NewAreaTarget.Top:
                case NewAreaTarget.Bottom:
                    return Orientation.Vertical;

                default: throw new ArgumentException("Request target: {0} is unknown", requestTarget.ToString());
            }
        }
    }
}
