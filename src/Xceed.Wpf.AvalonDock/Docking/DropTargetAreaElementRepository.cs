/*
 * Creates a docking area controller for each window region, with one docking manager controller
 * shared by all regions on the same UI task scheduler. Requests are routed by scheduler to a
 * cached per-scheduler item. That item checks that the region exposes window and grouping parts,
 * then on the UI scheduler builds the shared docking manager controller on first use, creates a
 * docking area manager, registers it as a drop target and subscribes it to window messages,
 * wrapping it in a resize degradation observer when the configured threshold is positive. The
 * registrations are disposed when the region is destroyed.
 */
using System;
using System.Configuration;
using System.Threading.Tasks;
using BrariVan.Common;
using System.Collections.Concurrent;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Windows;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Docking.Contracts;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal sealed class DropTargetAreaElementRepository : IDropTargetAreaElementRepository
    {
        private readonly IDockingWindowMessageSubscriber _dockingWindowMessageSubscriber;
        private readonly IDragFullWindowDegradationHandler _degradationHandler;
        private readonly IFactory<IDockingManager, TaskScheduler, bool, IDockingManagerController> _dockingManagerControllerFactory;
        private readonly IFactory<UiKey, IWindow, IGroupingWindowComponentPart, IDockingManagerController, IDockingAreaManager> _dockingAreaMangerFactory;
        private readonly IFactory<IWindow, IOverlayWindowHostWindow> _hostWindowFactory;
        /// <summary>
        /// One item per UI scheduler. GetOrAdd may run the factory more than once under contention,
        /// but only one item is kept and used.
        /// </summary>
        private readonly ConcurrentDictionary<TaskScheduler, IDropTargetAreaElementRepository> _itemsCollection = new ConcurrentDictionary<TaskScheduler, IDropTargetAreaElementRepository>();
        private readonly bool _enableGestures;
        private readonly bool _enableAvalonDockHook;
        /// <summary>
        /// Read once at construction; zero or less means the resize degradation wrapper is not
        /// used.
        /// </summary>
        private readonly int _resizeDegradationThreshold;

        public DropTargetAreaElementRepository(IDockingWindowMessageSubscriber dockingWindowMessageSubscriber,
                                                IDragFullWindowDegradationHandler degradationHandler,
                                                IFactory<IDockingManager, TaskScheduler, bool, IDockingManagerController> dockingManagerControllerFactory,
                                                IFactory<UiKey, IWindow, IGroupingWindowComponentPart, IDockingManagerController, IDockingAreaManager> dockingAreaMangerFactory,
                                                IFactory<IWindow, IOverlayWindowHostWindow> hostWindowFactory,
                                                bool enableGestures,
                                                bool enableAvalonDockHook)
        {
            Guard.ArgumentIsNotNull(dockingWindowMessageSubscriber, nameof(dockingWindowMessageSubscriber));
            Guard.ArgumentIsNotNull(dockingManagerControllerFactory, nameof(dockingManagerControllerFactory));
            Guard.ArgumentIsNotNull(dockingAreaMangerFactory, nameof(dockingAreaMangerFactory));
            Guard.ArgumentIsNotNull(hostWindowFactory, nameof(hostWindowFactory));

            _dockingWindowMessageSubscriber = dockingWindowMessageSubscriber;
            _degradationHandler = degradationHandler;
            _dockingManagerControllerFactory = dockingManagerControllerFactory;
            _dockingAreaMangerFactory = dockingAreaMangerFactory;
            _hostWindowFactory = hostWindowFactory;
            _enableGestures = enableGestures;
            _enableAvalonDockHook = enableAvalonDockHook;
            _resizeDegradationThreshold = ReadResizeDegradationThreshold();
        }

        /// <summary>
        /// A missing or unparsable setting yields 0 because TryParse sets the output to 0 on
        /// failure. For example, "50" gives 50 and "abc" gives 0.
        /// </summary>
        private int ReadResizeDegradationThreshold() {
            string rawConfigValue = ConfigurationManager.AppSettings.Get("magneto.docking.resizeDegradationThreshold");
            int.TryParse(rawConfigValue, out int configValue);
            return configValue;
        }

        public Task<IDockingAreaController> CreateDropAreaController(IViewController parentRegionController, TaskScheduler uiTaskScheduler)
        {
            Guard.ArgumentIsNotNull(parentRegionController, nameof(parentRegionController));
            Guard.ArgumentIsNotNull(uiTaskScheduler, nameof(uiTaskScheduler));

            // The factory ignores its parameter and uses uiTaskScheduler, which has the same
            // value.
            return _itemsCollection.GetOrAdd(uiTaskScheduler, scheduler => new DropTargetAreaElementRepositorySchedulerItem(this, uiTaskScheduler, _enableGestures, _enableAvalonDockHook)).CreateDropAreaController(parentRegionController, uiTaskScheduler);
        }

        private class DropTargetAreaElementRepositorySchedulerItem : IDropTargetAreaElementRepository
        {
            private readonly DropTargetAreaElementRepository _owner;
            private readonly TaskFactory _uiTaskFactory;
            private readonly bool _enableGestures;
            private readonly bool _enableAvalonHook;
            /// <summary>
            /// Created on first request inside a task on this item's UI scheduler, then reused by
            /// every later region on that scheduler.
            /// </summary>
            private IDockingManagerController _dockingManagerController;

            public DropTargetAreaElementRepositorySchedulerItem(DropTargetAreaElementRepository owner, TaskScheduler uiTaskScheduler, bool enableGestures, bool enableAvalonHook)
            {
                _owner = owner;
                _enableGestures = enableGestures;
                _enableAvalonHook = enableAvalonHook;
                _uiTaskFactory = new TaskFactory(uiTaskScheduler);
            }

            /// <summary>
            /// The controller checks run synchronously on the caller's thread, so a region without
            /// a window or grouping part throws here instead of producing a faulted task.
            /// </summary>
            public Task<IDockingAreaController> CreateDropAreaController(IViewController parentRegionController, TaskScheduler uiTaskScheduler)
            {
                // The view controller must also be an IUiComponent; otherwise the cast throws
                // InvalidCastException.
                IUiComponent parentRegion = (IUiComponent)parentRegionController;
                if (!parentRegion.TryGetController(out IWindow windowElement))
                {
                    throw new InvalidOperationException("Window controller can not be requested");
                }

                if (!parentRegion.TryGetController(out IGroupingWindowComponentPart groupingWindowComponentPart))
                {
                    throw new InvalidOperationException("Window controller can not be requested");
                }

                return _uiTaskFactory.StartNew<IDockingAreaController>(() =>
                {
                    if (_dockingManagerController == null)
                    {
                        _dockingManagerController = _owner._dockingManagerControllerFactory.Create(new DockingManager(_owner._hostWindowFactory, _enableGestures), _uiTaskFactory.Scheduler, _enableAvalonHook);
                    }

                    IDockingAreaManager regionObserver = _owner._dockingAreaMangerFactory.Create(parentRegionController.ComponentKey, windowElement, groupingWindowComponentPart, _dockingManagerController);
                    IDisposable registrationToken = _dockingManagerController.RegisterDropTargetArea(windowElement, regionObserver);
                    IDockingWindowMessageObserver messageObserver = regionObserver;
                    // With a positive threshold, window messages pass through the degradation
                    // wrapper before they reach the docking area manager; otherwise the manager is
                    // subscribed directly.
                    if (_owner._resizeDegradationThreshold > 0) {
                        messageObserver = new ResizeDegradationThreshold(regionObserver, _owner._degradationHandler, _owner._resizeDegradationThreshold);
                    }
                    IDisposable subscriberToken = _owner._dockingWindowMessageSubscriber.Subscribe(windowElement, messageObserver);
                    // When the region is destroyed, the drop target registration is released
                    // first, then the message subscription, and the docking area manager itself
                    // last.
                    parentRegionController.WhenDestroyed(x =>
                    {
                        registrationToken.Dispose();
                        subscriberToken.Dispose();
                        regionObserver.Dispose();
                    });

                    // The docking area manager itself serves as the returned controller.
                    return regionObserver;

                });
            }
        }
    }

}
