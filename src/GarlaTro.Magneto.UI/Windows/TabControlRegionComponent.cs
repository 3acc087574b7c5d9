/*
 * Groups tabs into one region that sits inside a parent tab region, and drops itself once it holds
 * no tabs or its parent is destroyed. Tab adds, removes and initializations are recorded here and
 * then forwarded to the current parent. MoveToRegion swaps that parent and replays remove, add and
 * initialize for each child in the new parent. Next, previous and close commands pass through
 * throttled subjects before raising their events. Service status changes are re-raised as events.
 * Controller lookups fall back to the parent, which is how the enclosing window and window
 * component are found. A lock guards the child set and the parent swap.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows.Input;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Controls;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity.Controllers;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Utility;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.Contracts;
using System.Diagnostics.CodeAnalysis;
using GarlaTro.UI.Contracts.Modularity;

namespace GarlaTro.Magneto.UI.Windows
{
    internal sealed class TabControlRegionComponent : ITabControlRegionComponent, IAddTabServiceConsumer
    {
        /// <summary>
        /// Guards _regionChildren and the _parentRegion swap, so Children, RegionKey, MoveToRegion
        /// and DestroySelf see a consistent pair.
        /// </summary>
        private readonly object _syncRoot = new object();

        private readonly UiKey _componentKey;
        private readonly IUiRepository _uiRepository;
        private readonly TaskFactory _backgroundTaskFactory;

        private readonly IRibbonWindowStatusService _ribbonWindowStatusService;
        private readonly ILayoutService _layoutService;

        /// <summary>
        /// Children of this group. Membership is tracked here while layout is delegated to the
        /// parent region.
        /// </summary>
        private readonly HashSet<IMagnetoTabComponent> _regionChildren = new HashSet<IMagnetoTabComponent>();

        private readonly ICommand _addTabCommand;
        private readonly ICommand _activateNextTabCommand;
        private readonly ICommand _activatePreviousTabCommand;
        /// <summary>
        /// Carries the direction of each accepted next/previous request: true for next, false for
        /// previous.
        /// </summary>
        private readonly Subject<bool> _activateTabSubject = new Subject<bool>();

        private readonly ICommand _shareCurrentTabCommand;

        private readonly ICommand _closeTabCommand;
        private readonly Subject<bool> _closeTabSubject = new Subject<bool>();

        private readonly IWindowNavigationStatusService _windowNavigationStatusService;

        /// <summary>
        /// Holds the subscription to the current parent's destruction. Assigning a new one in
        /// MoveToRegion disposes the old, so only the current parent can destroy this component.
        /// </summary>
        private readonly SerialDisposable _parentDestroyAnchor = new SerialDisposable();

        private IDisposable _activateTabSubscription;
        private IDisposable _closeTabSubscription;

        private IAddTabService _addTabService;

        /// <summary>
        /// Volatile because it is replaced under the lock by MoveToRegion but read without it by
        /// Add, Remove, Initialize and TryGetController.
        /// </summary>
        private volatile IMagnetoTabParentComponent _parentRegion;
        private volatile bool _isDestroyed;

        public TabControlRegionComponent(UiKey componentKey,
                                         IMagnetoTabParentComponent parentRegion,
                                         IUiRepository uiRepository,
                                         TaskFactory backgroundTaskFactory,
                                         IRibbonWindowStatusService ribbonWindowStatusService,
                                         ILayoutService layoutService,
                                         IWindowNavigationStatusService windowNavigationStatusService)
        {
            _componentKey = componentKey;
            _parentRegion = parentRegion;
            _uiRepository = uiRepository;
            _backgroundTaskFactory = backgroundTaskFactory;
            _ribbonWindowStatusService = ribbonWindowStatusService;
            _layoutService = layoutService;
            _windowNavigationStatusService = windowNavigationStatusService;

            // Subscribes before any other setup, passing DestroySelf, which compares the parent it
            // is given with _parentRegion.
            _parentDestroyAnchor.Disposable = parentRegion.WhenDestroyed(DestroySelf);

            _addTabCommand = new DelegateCommand(AddTabProcedure);
            _activateNextTabCommand = new DelegateCommand(() => ActivateTabProcedure(true));
            _activatePreviousTabCommand = new DelegateCommand(() => ActivateTabProcedure(false));

            _shareCurrentTabCommand = new DelegateCommand(ShareCurrentTabProcedure);

            _closeTabCommand = new DelegateCommand(CloseTabProcedure);

            // Throttle emits only after 150 ms with no new request, so a burst collapses to its
            // last value. For example, three next presses 50 ms apart raise
            // RequestNextTabActivation once, 150 ms after the third. Rx raises the event on its
            // scheduler thread, not the caller's.
            _activateTabSubscription = _activateTabSubject.Throttle(TimeSpan.FromMilliseconds(150))
                .Subscribe(forward =>
                           {
                               if (forward)
                               {
                                   RequestNextTabActivation();
                               }
                               else
                               {
                                   RequestPreviousTabActivation();
                               }
                           });

            // Same 150 ms throttle for close requests; the pushed value is ignored and only
            // RequestCloseTab is raised.
            _closeTabSubscription = _closeTabSubject.Throttle(TimeSpan.FromMilliseconds(150))
                .Subscribe(forward =>
                           {
                               RequestCloseTab();
                           });
        }

        /// <summary>
        /// These events start with an empty handler so the throttled subscriptions and status
        /// handlers can invoke them without a null check.
        /// </summary>
        public event System.Action RequestNextTabActivation = () => { };

        public event System.Action RequestPreviousTabActivation = () => { };

        public event System.Action RequestCloseTab = () => { };

        public event System.Action<bool> IsRibbonWindowLoadedChanged = a => { };

        public event System.Action<bool> IsWindowNavigationStatusChanged = a => { };

        public event EventHandler Destroyed;
        public event EventHandler<PropertyChangedEventArgs<UiKey>> RegionKeyChanged;
        public IEnumerable<IMagnetoTabComponent> Children
        {
            get
            {
                lock (_syncRoot)
                {
                    // Copies the set under the lock so callers can enumerate while children are
                    // added or removed.
                    return _regionChildren.ToList();
                }
            }
        }

        public bool IsDestroyed
        {
            get { return _isDestroyed; }
        }

        public UiKey ComponentKey
        {
            get { return _componentKey; }
        }

        public UiKey RegionKey
        {
            get
            {
                lock (_syncRoot)
                {
                    // The region key is the parent's component key, so it changes whenever
                    // MoveToRegion swaps the parent.
                    return _parentRegion.ComponentKey;
                }
            }
        }

        /// <summary>
        /// Moves the whole group to another parent region and completes with regionKey after every
        /// child has been moved. The parent swap and destroy re-subscription happen at once under
        /// the lock, before any child is moved.
        /// </summary>
        public Task<UiKey> MoveToRegion(UiKey regionKey)
        {
            IMagnetoTabParentComponent newRegion = _uiRepository.ResolveController<IMagnetoTabParentComponent>(regionKey);

            IMagnetoTabParentComponent oldRegion;
            List<IMagnetoTabComponent> currentChildren;
            lock (_syncRoot)
            {
                oldRegion = _parentRegion;
                _parentRegion = newRegion;
                currentChildren = _regionChildren.ToList();
                _parentDestroyAnchor.Disposable = newRegion.WhenDestroyed(DestroySelf);
            }

            // With no children, returns the new key at once and raises no RegionKeyChanged.
            if (currentChildren.Count == 0) return regionKey.FromValue();

            var relocateTasks = new Task[currentChildren.Count];
            for (var index = 0; index < currentChildren.Count; index++)
            {
                IMagnetoTabComponent child = currentChildren[index];
                // Per child: remove from the old region, then add to the new, then initialize in
                // the new. Each Wait rethrows a failure of the step before, so a child whose
                // removal fails is not added.
                relocateTasks[index] = oldRegion.Remove(child)
                    .ContinueSynchronouslyWith(r =>
                                               {
                                                   r.Wait();
                                                   return newRegion.Add(child);
                                               }, _backgroundTaskFactory.Scheduler)
                    .Unwrap(_backgroundTaskFactory.Scheduler)
                    .ContinueSynchronouslyWith(a =>
                                               {
                                                   a.Wait();
                                                   return newRegion.Initialize(child);
                                               }, _backgroundTaskFactory.Scheduler)
                    .Unwrap(_backgroundTaskFactory.Scheduler);
            }

            // Captured before the continuation because the old parent's key is needed for the
            // event after the move.
            UiKey oldRegionComponentKey = oldRegion.ComponentKey;
            return _backgroundTaskFactory.ContinueWhenAll(relocateTasks, tasks =>
                                                                         {
                                                                             // If any child's chain failed, the combined
                                                                             // exception faults the returned task and
                                                                             // RegionKeyChanged is not raised.
                                                                             AggregateException exception = tasks.AggregateExceptions();
                                                                             if (exception != null)
                                                                             {
                                                                                 throw exception;
                                                                             }
                                                                             this.RaiseEvent(RegionKeyChanged,
                                                                                             new PropertyChangedEventArgs<UiKey>(oldRegionComponentKey,
                                                                                                                                 regionKey));
                                                                             return regionKey;
                                                                         });
        }

        /// <summary>
        /// Answers with this instance when it implements the requested type. Otherwise it asks the
        /// parent region, which may in turn ask its own parent.
        /// </summary>
        public bool TryGetController<TController>(out TController controller) where TController : class
        {
            controller = this as TController;
            return controller != null || _parentRegion.TryGetController(out controller);
        }

        public TController GetController<TController>() where TController : class
        {
            TController controller;
            if (!TryGetController(out controller))
            {
                // Reached when neither this component nor any parent up the chain implements
                // TController.
                throw new NotSupportedException($"Component doesn't provide controller of type {typeof(TController)}");
            }
            return controller;
        }

        /// <summary>
        /// Records the child and points its Container at this group before the parent adds it, so
        /// the child already resolves controllers through here.
        /// </summary>
        public Task Add(IMagnetoTabComponent component)
        {
            lock (_syncRoot)
            {
                _regionChildren.Add(component);
            }
            component.Container = this;
            return _parentRegion.Add(component);
        }

        /// <summary>
        /// Removes the child here and from the parent. When that leaves the set empty, this group
        /// destroys itself.
        /// </summary>
        public Task Remove(IMagnetoTabComponent component)
        {
            var hasChildren = true;
            lock (_syncRoot)
            {
                _regionChildren.Remove(component);
                if (_regionChildren.Count == 0)
                {
                    hasChildren = false;
                }
            }
            Task task = _parentRegion.Remove(component);
            if (!hasChildren)
            {
                // Passes the current parent so the identity check in DestroySelf succeeds. The
                // parent's Remove task has already been started and is still returned.
                DestroySelf(_parentRegion);
            }
            return task;
        }

        public Task Initialize(IMagnetoTabComponent component)
        {
            // Removes any earlier handler before subscribing, so one group holds a single handler
            // per service event however many children are initialized; DestroySelf removes it.
            _ribbonWindowStatusService.StatusChanged -= OnRibbonWindowStatusChanged;
            _ribbonWindowStatusService.StatusChanged += OnRibbonWindowStatusChanged;
            _windowNavigationStatusService.StatusChanged -= OnWindowNavigationStatusChanged;
            _windowNavigationStatusService.StatusChanged += OnWindowNavigationStatusChanged;
            return _parentRegion.Initialize(component);
        }

        /// <summary>
        /// Runs when the parent is destroyed or the group becomes empty. Service handlers are
        /// removed in every case. The rest happens only if parent is still the current parent, so a
        /// late notice from a region left by MoveToRegion is ignored.
        /// </summary>
        private void DestroySelf(IMagnetoTabParentComponent parent)
        {
            _ribbonWindowStatusService.StatusChanged -= OnRibbonWindowStatusChanged;
            _windowNavigationStatusService.StatusChanged -= OnWindowNavigationStatusChanged;

            var destroySelf = false;
            lock (_syncRoot)
            {
                if (ReferenceEquals(_parentRegion, parent))
                {
                    // Sets the flag under the lock together with the identity check.
                    destroySelf = _isDestroyed = true;
                }
            }
            if (destroySelf)
            {
                _activateTabSubscription.Dispose();
                _activateTabSubject.Dispose();
                _closeTabSubscription.Dispose();
                _closeTabSubject.Dispose();
                _parentDestroyAnchor.Dispose();
                // Subjects and subscriptions are disposed before Destroyed is raised, so throttled
                // requests still pending are not raised afterwards.
                this.RaiseEvent(Destroyed, EventArgs.Empty);
            }
        }

        private void OnRibbonWindowStatusChanged(RibbonWindowAvailabilityStatus status)
        {
            // Re-raises the status as a yes/no value computed by IsRibbonWindowLoaded; the
            // detailed status argument is not passed on.
            IsRibbonWindowLoadedChanged(IsRibbonWindowLoaded);
        }

        private void OnWindowNavigationStatusChanged()
        {
            IsWindowNavigationStatusChanged(_windowNavigationStatusService.IsEnabled);
        }

        public ICommand AddTabCommand
        {
            // Null until AddTabService has been set, so the command is not offered without a
            // service to handle it.
            get { return _addTabService == null ? null : _addTabCommand; }
        }

        private void AddTabProcedure()
        {
            // Acts only when the enclosing window, found through the parent chain, is active, and
            // only when a child tab is active.
            var window = this.GetController<IMagnetoWindow>();
            if (!window.IsActive) return;
            IMagnetoTabComponent tabComponent = Children.FirstOrDefault(x => x.IsActive);
            if (tabComponent != null)
            {
                IMagnetoWindowComponent windowComponent = this.GetController<IMagnetoWindowComponent>();
                Rectangle rectangle = window.GetRectangle();
                // When the window component has exactly one child, the hovered new-tab button's
                // rectangle is used. Otherwise the button registered under this group's key is
                // used.
                Rectangle hoveredTabRectangle = windowComponent.Children.Count() == 1
                    ? window.GetHoveredNewTabButton().GetRectangle()
                    : window.GetNewTabButtonById(this.ComponentKey).GetRectangle();
                _addTabService.AddTabRequested(tabComponent.ComponentKey, rectangle, hoveredTabRectangle);
            }
        }

        public ICommand ActivateNextTabCommand
        {
            get { return _activateNextTabCommand; }
        }

        public ICommand ActivatePreviousTabCommand
        {
            get { return _activatePreviousTabCommand; }
        }

        private void ActivateTabProcedure(bool forward)
        {
            // Switching needs at least two tabs. The selected tab and the enclosing window
            // component must both be active, or the request is dropped before reaching the
            // throttle.
            if (_regionChildren.Count > 1)
            {
                IMagnetoTabComponent tabComponent = _regionChildren.FirstOrDefault(x => x.IsSelected);
                if (tabComponent != null && tabComponent.IsActive && this.GetController<IMagnetoWindowComponent>().IsActive)
                {
                    _activateTabSubject.OnNext(forward);
                }
            }
        }

        private void CloseTabProcedure()
        {
            // Closing needs at least one tab, with the same selected, active and window-active
            // checks as activation.
            if (_regionChildren.Count > 0)
            {
                IMagnetoTabComponent tabComponent = _regionChildren.FirstOrDefault(x => x.IsSelected);
                if (tabComponent != null && tabComponent.IsActive && this.GetController<IMagnetoWindowComponent>().IsActive)
                {
                    _closeTabSubject.OnNext(true);
                }
            }
        }

        public ICommand ShareCurrentTabCommand
        {
            get { return _shareCurrentTabCommand; }
        }

        /// <summary>
        /// Not throttled: it asks the layout service to share the selected tab, using the enclosing
        /// window component's key, when both the tab and the window are active.
        /// </summary>
        private void ShareCurrentTabProcedure()
        {
            IMagnetoTabComponent tabComponent = _regionChildren.FirstOrDefault(x => x.IsSelected);
            if (tabComponent != null && tabComponent.IsActive)
            {
                var window = this.GetController<IMagnetoWindowComponent>();
                if (window.IsActive)
                {
                    _layoutService.ShareTab(window.ComponentKey, tabComponent.ComponentKey);
                }
            }
        }

        public ICommand CloseTabCommand
        {
            get { return _closeTabCommand; }
        }

        public bool IsRibbonWindowLoaded
        {
            // Any status other than Unavailable counts as loaded.
            get { return _ribbonWindowStatusService.Status != RibbonWindowAvailabilityStatus.Unavailable; }
        }

        /// <summary>
        /// Write-only; it controls whether AddTabCommand is exposed and which service
        /// AddTabProcedure calls.
        /// </summary>
        public IAddTabService AddTabService
        {
            set { _addTabService = value; }
        }

        public bool IsWindowNavigationEnabled
        {
            get { return _windowNavigationStatusService.IsEnabled; }
        }
    }
}
