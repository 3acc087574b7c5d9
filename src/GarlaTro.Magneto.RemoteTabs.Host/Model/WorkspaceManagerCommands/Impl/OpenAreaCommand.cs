/*
 * Opens a new tab area beside an existing component named by the request's RelativeTo and answers
 * with the area's id and the layout of its window. The work is one continuation chain: the
 * component's docking-area controller creates a tabs pane on the background scheduler, and the
 * requested area is handed as a single-tab pane to the tab-strip command together with the
 * component's window controller. The opened tabs are then shown on the UI scheduler before the
 * window holding the area is resolved and its layout collected. A correlation-id logging scope
 * spans the whole chain and is released by its last step.
 */
namespace GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Impl
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;

    using Common.Logging;

    using BrariVan.Common.Extensions;
    using BrariVan.Shell.Contracts.Modularity;
    using BrariVan.Shell.Core.Modularity;

    using GarlaTro.Contracts.Logging;
    using GarlaTro.Magneto.RemoteTabs.Contracts;
    using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
    using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
    using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
    using GarlaTro.UI.Contracts.Modularity;
    using GarlaTro.UI.Contracts.Modularity.ComponentParts;
    using GarlaTro.UI.Contracts.Modularity.Controllers;
    using GarlaTro.UI.Modularity;
    using GarlaTro.UI.Windows;

    using Xceed.Wpf.AvalonDock.Docking.Contracts;

    using Guard = BrariVan.Common.Guard;

    /// <summary>
    /// Holds no per-call state; each Execute builds its own continuation chain, so calls do not
    /// share anything beyond the injected collaborators.
    /// </summary>
    internal class OpenAreaCommand : IOpenAreaCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<OpenAreaCommand>();

        private readonly IOpenTabStripsCommand _openTabStripsCommand;

        private readonly IWorkspaceLayoutProvider _workspaceLayoutProvider;

        private readonly IWindowsWatcher _windowsWatcher;

        private readonly IUiRepository _uiRepository;

        private readonly ILogContextProvider _logContextProvider;

        /// <summary>
        /// Only its Scheduler is used, to run the step that shows the opened tabs.
        /// </summary>
        private readonly TaskFactory _uiTaskFactory;

        /// <summary>
        /// Runs pane creation, tab-strip opening, window lookup and layout collection off the UI
        /// thread.
        /// </summary>
        private readonly TaskScheduler _backgroundTaskScheduler;

        public OpenAreaCommand(
            IOpenTabStripsCommand openTabStripsCommand,
            IWorkspaceLayoutProvider workspaceLayoutProvider,
            IWindowsWatcher windowsWatcher,
            IUiRepository uiRepository,
            ILogContextProvider logContextProvider,
            TaskFactory uiTaskFactory,
            TaskScheduler backgroundTaskScheduler)
        {
            _openTabStripsCommand = openTabStripsCommand;
            _workspaceLayoutProvider = workspaceLayoutProvider;
            _windowsWatcher = windowsWatcher;
            _uiRepository = uiRepository;
            _uiTaskFactory = uiTaskFactory;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _logContextProvider = logContextProvider;
        }

        public Task<OpenNewAreaResponse> Execute(OpenNewAreaRequest request, IWorkspaceManagerState state)
        {
            // When RelativeTo does not resolve to a component, no scope is opened and control
            // drops to the warning path below.
            if (_uiRepository.TryResolveController<IUiComponent>(request.RelativeTo, out var uiComponent))
            {
                // Kept open across every continuation and disposed only in the final one.
                var loggingScope = _logContextProvider.CreateCorrelationIdContext(initiator: nameof(OpenAreaCommand));

                // The component must carry both a docking-area controller provider and a window
                // controller, since the chain uses each.
                Guard.IsTrue(uiComponent.TryGetController(out IDockingAreaControllerProvider dockingAreaControllerProvider), "IDockingAreaControllerProvider is not found");
                Guard.IsTrue(uiComponent.TryGetController(out IMagnetoWindowComponentController magnetoWindowComponentController), "IMagnetoWindowComponentController is not found");

                // ControllerPromise yields the docking controller; CreateTabsPane returns a task
                // of the new pane key, so Unwrap flattens the nested task.
                return dockingAreaControllerProvider.ControllerPromise
                    .ContinueWith(dockingAreaControllerTask => dockingAreaControllerTask.Result.CreateTabsPane(request), _backgroundTaskScheduler)
                    .Unwrap(_backgroundTaskScheduler)
                    .ContinueWith(paneTask =>
                    {
                        UiKey paneKey = paneTask.Result;

                        // The new pane holds exactly one tab, the requested area, under the key
                        // just created for the pane.
                        TabsAreaDto pane = new TabsAreaDto
                        {
                            DockableId = paneKey,
                            Tabs = new[]
                            {
                                request.Area,
                            },
                        };

                        System.Collections.Generic.List<TabsAreaDto> panes = new System.Collections.Generic.List<TabsAreaDto>()
                            {
                                pane
                            };

                        // The window controller is cast to IUiComponent, so the object must
                        // implement both interfaces or an InvalidCastException ends the chain.
                        return _openTabStripsCommand.Execute(state, (IUiComponent)magnetoWindowComponentController, panes);
                    })
                    .Unwrap(_backgroundTaskScheduler)
                    .ContinueWith(tabStripsTask =>
                    {
                        // Only one pane was passed in, so the first strip context is that pane's;
                        // an empty TabsStrips would throw InvalidOperationException.
                        TabStripBuildContext paneBuildContext = tabStripsTask.Result.TabsStrips.First();

                        Logger.InfoFormat("Tab with areaId: {0} opened relative to: {1}", request.Area.AreaId, request.RelativeTo);
                        // Runs on the UI scheduler because showing and activating tabs touches the
                        // visual tree.
                        foreach (TabBuildContext tab in paneBuildContext.Tabs)
                        {
                            tab.VisibilityController.Show();

                            if (paneBuildContext.ActiveTab != null)
                            {
                                paneBuildContext.ActiveTab.Activate();
                            }
                        }
                    }, _uiTaskFactory.Scheduler)
                    .ContinueWith(t =>
                    {
                        // Wait rethrows a failure of the UI step, wrapped in an
                        // AggregateException, so the window lookup never runs after the tabs
                        // failed to open.
                        t.Wait();
                        // The area id itself is resolved as an IWindow, and the windows watcher
                        // maps that window to its owning component's key.
                        Guard.IsTrue(_uiRepository.TryResolveController(request.Area.AreaId, out IWindow window), $"Cannot find window with Id: {request.Area.AreaId}");

                        IUiComponent windowuiComponent = _windowsWatcher.GetComponent(window);

                        return new WindowReadyDto()
                        {
                            WindowKey = windowuiComponent.ComponentKey,
                            ReadyAreasKeys = new[]
                            {
                                request.Area.AreaId,
                            },
                        };
                    }, _backgroundTaskScheduler)
                    .ContinueWith(t => _workspaceLayoutProvider.CollectWindowById(t.Result.WindowKey).ContinueWith(
                        layoutTask => new OpenNewAreaResponse()
                        {
                            AreaId = t.Result.ReadyAreasKeys.First(),
                            WindowLayout = layoutTask.Result.WindowDto,
                        }), _backgroundTaskScheduler)
                    .Unwrap(_backgroundTaskScheduler).ContinueWith(t =>
                    {
                        loggingScope.Dispose();
                        return t.Result;
                    });
            }

            // No pane is built; the caller receives an ArgumentOutOfRangeException carrying the
            // same text as the warning.
            string message = $"Tab with id: {request.RelativeTo} is not found";
            Logger.WarnFormat(message);
            return new ArgumentOutOfRangeException(message).FromException<OpenNewAreaResponse>();
        }
    }
}
