/*
 * Detaches a docked tab, or a whole pane of tabs, from the docking layout and moves its components
 * into a new desktop window that is then shown as the window the user is dragging. Both entry
 * points check that the content can float, pick a window size from the layout, remove the models
 * from their pane and ask the old region controllers to move into a new desktop region.
 * Continuations on the UI task factory size, attach and show the new window. Background
 * continuations do the bookkeeping. Errors in the UI step go to the exception handling strategy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Common.Threading;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Shell.Contracts.Modularity.Builders;
using BrariVan.Shell.Contracts.Modularity.Controllers;
using BrariVan.Shell.Core.Modularity;
using GarlaTro.Contracts;
using GarlaTro.UI.Contracts;
using GarlaTro.UI.Contracts.Constants;
using GarlaTro.UI.Contracts.Modularity.Controllers;
using GarlaTro.UI.Contracts.Modularity.ComponentParts;
using GarlaTro.UI.Contracts.Windows;
using GarlaTro.UI.Modularity;
using GarlaTro.UI.Windows;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Docking
{
    internal sealed class DropOutManager : IDropOutManager
    {
        private static readonly ILog Log = LogManager.GetLogger<DropOutManager>();

        private readonly IUiRepository _uiRepository;
        private readonly IDockingManagerController _dockingManagerController;
        private readonly IDockingAreaUiComponentElementRegistry _dockingAreaUiComponentElementRegistry;
        private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
        /// <summary>
        /// Continuations that touch window objects are scheduled through this factory, and so is
        /// the topmost-flag copy.
        /// </summary>
        private readonly TaskFactory _uiTaskFactory;
        /// <summary>
        /// Bookkeeping continuations and the chain of region moves run on this scheduler rather
        /// than on the UI one.
        /// </summary>
        private readonly TaskScheduler _backgroundTaskScheduler;

        public DropOutManager(IUiRepository uiRepository,
            IDockingManagerController dockingManagerController,
            IDockingAreaUiComponentElementRegistry dockingAreaUiComponentElementRegistry,
            IExceptionHandlingStrategy exceptionHandlingStrategy,
            TaskFactory uiTaskFactory,
            TaskScheduler backgroundTaskScheduler)
        {
            Guard.ArgumentIsNotNull(uiRepository, "uiRepository");
            Guard.ArgumentIsNotNull(dockingManagerController, "dockingManagerController");
            Guard.ArgumentIsNotNull(dockingAreaUiComponentElementRegistry, nameof(dockingAreaUiComponentElementRegistry));
            Guard.ArgumentIsNotNull(uiTaskFactory, "uiTaskFactory");
            Guard.ArgumentIsNotNull(backgroundTaskScheduler, "backgroundTaskScheduler");
            Guard.ArgumentIsNotNull(exceptionHandlingStrategy, nameof(exceptionHandlingStrategy));
            _uiRepository = uiRepository;
            _dockingManagerController = dockingManagerController;
            _dockingAreaUiComponentElementRegistry = dockingAreaUiComponentElementRegistry;
            _exceptionHandlingStrategy = exceptionHandlingStrategy;
            _uiTaskFactory = uiTaskFactory;
            _backgroundTaskScheduler = backgroundTaskScheduler;
        }

        /// <summary>
        /// Floats a single tab. Nothing happens when it cannot float or is the only component in
        /// its window. Otherwise the tab is removed from its pane before the asynchronous move
        /// starts, so the layout change is synchronous while window creation completes later.
        /// </summary>
        public void StartDraggingFloatingWindowForContent(LayoutAnchorable contentModel)
        {
            if (!contentModel.CanFloat || _dockingAreaUiComponentElementRegistry.IsTheOnlyComponentInsideWindow(contentModel))
            {
                return;
            }

            IUiComponent dropingUiComponent = _dockingAreaUiComponentElementRegistry.GetContainedComponent(contentModel);
            IParentRegionController oldWindowContainerRegionController = _dockingAreaUiComponentElementRegistry.GetContainedComponentDropOutController(contentModel);
            IMagnetoWindowComponentController magnetoWindowComponent;
            // The source window controller is needed later: its key locates the old window for the
            // topmost copy, and it receives the drop-out notification.
            Guard.IsTrue(dropingUiComponent.TryGetController(out magnetoWindowComponent), "Cannot find magnetoWindow");

            // The parent is cast to two interfaces; a parent implementing neither throws
            // InvalidCastException here, before the layout is changed.
            ILayoutPane layoutPaneContainingToDroppedTab = (ILayoutPane)contentModel.Parent;
            ILayoutPositionableElementWithActualSize parentPaneAsWithActualSize = (ILayoutPositionableElementWithActualSize)contentModel.Parent;
            // Size fallback order is the pane's measured width, then the tab's floating width,
            // then the pane's floating width. For example, ActualWidth 0 and tab FloatingWidth 300
            // give 300.
            double windowWidth = GetNonZeroValue(() => parentPaneAsWithActualSize.ActualWidth,
                () => contentModel.FloatingWidth,
                () => parentPaneAsWithActualSize.FloatingWidth);
            double windowHeight = GetNonZeroValue(() => parentPaneAsWithActualSize.ActualHeight,
                () => contentModel.FloatingHeight,
                () => parentPaneAsWithActualSize.FloatingHeight);

            // The index is taken from a snapshot of Children so that RemoveChildAt removes exactly
            // this tab.
            int indexOfRemovedContent = layoutPaneContainingToDroppedTab.Children.ToList().IndexOf(contentModel);
            layoutPaneContainingToDroppedTab.RemoveChildAt(indexOfRemovedContent);
            contentModel.Content = null;

            // The move yields the key of the newly created window region. Reading Result in the
            // first continuation rethrows a failed move; the error is then handled and a null key
            // flows on, so the second continuation skips the window lookups but still raises the
            // drop-out event, which then only logs warnings.
            oldWindowContainerRegionController.MoveToRegion(DesktopRegionBuilder.Key)
                .ContinueWith(containingRegionTask =>
                    {
                        UiKey? newWindowRegionUiKey = null;
                        try
                        {
                            newWindowRegionUiKey = containingRegionTask.Result;
                            ShowDraggingWindowWithSize(newWindowRegionUiKey.Value, windowWidth, windowHeight);
                        }
                        catch (Exception error)
                        {
                            this._exceptionHandlingStrategy.HandleError(error);
                        }

                        return newWindowRegionUiKey;
                    },
                    _uiTaskFactory)
                .ContinueWith(t =>
                    {
                        var newWindowRegionUiKey = t.Result;
                        IMagnetoWindowComponentController newWindowComponent = null;
                        if (newWindowRegionUiKey != null)
                        {
                            // The same region key is resolved as three controller types. A failed
                            // lookup leaves null, and the topmost copy only happens when both the
                            // new and the old window resolve.
                            _uiRepository.TryResolveController(newWindowRegionUiKey.Value, out newWindowComponent);
                            IWindow newWindow, oldWindow;
                            _uiRepository.TryResolveController(newWindowRegionUiKey.Value, out newWindow);
                            _uiRepository.TryResolveController(magnetoWindowComponent.ComponentKey, out oldWindow);
                            // Setting IsTopmost is marshalled to the UI factory and not awaited,
                            // so the notification below can be raised before the flag is copied.
                            _uiTaskFactory.StartNew(() =>
                            {
                                if (oldWindow != null && newWindow != null)
                                {
                                    newWindow.IsTopmost = oldWindow.IsTopmost;
                                }
                            });
                        }

                        RaiseWindowDropOutEvent(magnetoWindowComponent, newWindowComponent, contentModel.ContentId);

                        return newWindowRegionUiKey;
                    },
                    _backgroundTaskScheduler);
        }

        /// <summary>
        /// Tells the source window which new window received the tab, identifying the tab by a
        /// UiKey built from its ContentId. When the new window's controller could not be resolved,
        /// only two warnings are logged.
        /// </summary>
        private void RaiseWindowDropOutEvent(IMagnetoWindowComponentController sourceWindow, IMagnetoWindowComponentController newWindowComponent, string droppedOutTabId)
        {
            if (newWindowComponent != null)
            {
                sourceWindow.OnWindowDropOut(newWindowComponent.ComponentKey, new[] { UiKey.Create(droppedOutTabId) });
            }
            else
            {
                Log.WarnFormat("Tab drop out produced unknown window. Ignoring toolbar drop-out notification. ");
                Log.WarnFormat("Source window id: {0}, dropped-out tab id: {1}", sourceWindow.ComponentKey, droppedOutTabId);
            }
        }

        /// <summary>
        /// Floats a whole pane. It is refused if any child cannot float, and a single child goes
        /// through the tab path instead. For several children, their drop-out controllers are
        /// collected, their Content cleared and the pane emptied, and all components are then moved
        /// into one new window.
        /// </summary>
        public void StartDraggingFloatingWindowForPane(LayoutAnchorablePane paneModel)
        {
            if (paneModel.Children.Any(c => !c.CanFloat))
            {
                return;
            }

            if (paneModel.Children.Count == 1)
            {
                StartDraggingFloatingWindowForContent(paneModel.Children[0]);
                return;
            }


            ILayoutPositionableElementWithActualSize paneAsWithActualSize = paneModel;
            // Here floating size is preferred over measured size, the reverse of the tab path. For
            // example, FloatingWidth 0 and ActualWidth 420 give 420.
            double windowWidth = GetNonZeroValue(() => paneAsWithActualSize.FloatingWidth, () => paneAsWithActualSize.ActualWidth);
            double windowHeight = GetNonZeroValue(() => paneAsWithActualSize.FloatingHeight, () => paneAsWithActualSize.ActualHeight);
            LayoutAnchorable currentSelected = paneModel.SelectedContent;
            var oldWindowContainerRegionController = new List<IParentRegionController>(paneModel.Children.Count);
            foreach (LayoutAnchorable content in paneModel.Children)
            {
                IParentRegionController dropOutController = _dockingAreaUiComponentElementRegistry.GetContainedComponentDropOutController(content);
                content.Content = null;
                oldWindowContainerRegionController.Add(dropOutController);
            }

            // Removing from the end keeps the remaining indexes valid while the pane empties.
            while (paneModel.Children.Count > 0)
            {
                paneModel.RemoveChildAt(paneModel.Children.Count - 1);
            }

            // Only reached with two or more children, which the move helper requires.
            Task<UiKey> task = DropOutComponentsToNewRegion(oldWindowContainerRegionController);

            task.ContinueWith(containingRegionTask =>
            {
                try
                {
                    // Reselects the tab that was selected in the old pane once all components are
                    // in the new window.
                    currentSelected.IsSelected = true;
                    ShowDraggingWindowWithSize(containingRegionTask.Result, windowWidth, windowHeight);
                }
                catch (Exception error)
                {
                    this._exceptionHandlingStrategy.HandleError(error);
                }
            }, _uiTaskFactory);
        }

        /// <summary>
        /// Moves the first component into a new desktop region and then moves every other component
        /// into that same region. For example, with A, B and C, A's move creates region K, B and C
        /// are moved into K, and the task yields K. Waiting on the last move, it gathers the
        /// exceptions of all the follow-up moves and throws them together. Unwrap flattens the
        /// nested task. The list must hold at least two controllers, since the final step indexes
        /// the last follow-up task.
        /// </summary>
        private Task<UiKey> DropOutComponentsToNewRegion(List<IParentRegionController> droppedOutComponents)
        {
            return droppedOutComponents[0].MoveToRegion(DesktopRegionBuilder.Key).ContinueWith(containingRegionTask =>
            {
                TaskContinuation taskContinuation = new TaskContinuation(_backgroundTaskScheduler);
                var moveTasks = new List<Task<UiKey>>(droppedOutComponents.Count - 1);
                foreach (IParentRegionController parentRegionController in droppedOutComponents.Skip(1))
                {
                    IParentRegionController contentModelParent = parentRegionController;
                    // Copying the loop variable gives each lambda its own controller.
                    moveTasks.Add(taskContinuation.Continue(() => contentModelParent.MoveToRegion(containingRegionTask.Result)));
                }

                return moveTasks[moveTasks.Count - 1].ContinueSynchronouslyWith(_ =>
                {
                    AggregateException error = moveTasks.AggregateExceptions();
                    if (error != null)
                    {
                        throw error;
                    }

                    return containingRegionTask.Result;
                }, _backgroundTaskScheduler);
            }, _backgroundTaskScheduler).Unwrap(_backgroundTaskScheduler);
        }

        /// <summary>
        /// Must run on the UI factory, as both callers do. It resolves the window, its strategy
        /// part and its view for the region key, and throws if one cannot be resolved. The
        /// automatic position strategy is turned off, the drag is attached by window handle before
        /// Show, and the docking manager is told to collect garbage afterwards.
        /// </summary>
        private void ShowDraggingWindowWithSize(UiKey windowRegionKey, double windowWidth, double windowHeight)
        {
            IViewController draggingWindowSchellUiComponent = _uiRepository.ResolveController<IViewController>(windowRegionKey);
            IWindowStrategyControllerPart windowStrategyControllerPart = _uiRepository.ResolveController<IWindowStrategyControllerPart>(windowRegionKey);
            IWindow draggingWindow = _uiRepository.ResolveController<IWindow>(windowRegionKey);
            draggingWindow.Width = windowWidth;
            draggingWindow.Height = windowHeight;
            draggingWindow.ShowActivated = true;
            windowStrategyControllerPart.ShouldApplyPositionStrategy = false;
            windowStrategyControllerPart.OwnerSpecification = WindowOwnerOption.Attached;
            _dockingManagerController.AttachDrag(draggingWindow.Handle);
            draggingWindowSchellUiComponent.Show();
            _dockingManagerController.CollectGarbage();
        }

        /// <summary>
        /// Calls the getters lazily, in order, and returns the first result that is not exactly
        /// zero; the remaining getters are not called. For example, (0, 0, 250) gives 250. Negative
        /// values count as non-zero, and if every getter yields zero the result is 0.
        /// </summary>
        private double GetNonZeroValue(params Func<double>[] getters)
        {
            foreach (Func<double> getter in getters)
            {
                double value = getter();
                if (value != 0)
                {
                    return value;
                }
            }

            return 0;
        }
    }
}
