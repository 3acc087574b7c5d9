/*
 * Opens one tab next to an existing tab and answers with the new area's key and the layout of its
 * window. Execute wraps OpenNewTabCore in a correlation-id logging scope and, once a window key
 * and area key are known, collects that window's layout for the response. OpenNewTabCore first
 * tries to place the tab into the strip holding the nextTo tab, showing it on the UI scheduler and
 * flagging the window as changed. When the tab, its strip or its window cannot be resolved, it
 * instead builds a one-window, one-tab workspace and asks the workspace state to open it as a new
 * window.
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
    using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
    using GarlaTro.Magneto.RemoteTabs.Contracts.Model;
    using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceContexts;
    using GarlaTro.Magneto.RemoteTabs.Host.Model.WorkspaceManagerCommands.Contracts;
    using GarlaTro.Magneto.UI.Windows;
    using GarlaTro.UI.Contracts.Modularity.Controllers;
    using GarlaTro.UI.Modularity;
    using GarlaTro.UI.Windows;

    using Guard = BrariVan.Common.Guard;

    internal class OpenNewTabCommand : IOpenNewTabCommand
    {
        private static readonly ILog Logger = LogManager.GetLogger<OpenNewTabCommand>();

        private readonly IUiRepository _uiRepository;

        private readonly IWindowsWatcher _windowsWatcher;

        private readonly IOpenTabsCommand _openTabsCommand;

        private readonly IWorkspaceLayoutProvider _workspaceLayoutProvider;

        private readonly TaskFactory _uiTaskFactory;

        private readonly TaskScheduler _backgroundTaskScheduler;

        private readonly IWindowsTitleRegistry _windowsTitleRegistry;

        private readonly ILogContextProvider _logContextProvider;

        public OpenNewTabCommand(
            IUiRepository uiRepository,
            IWindowsWatcher windowsWatcher,
            IOpenTabsCommand openTabsCommand,
            IWorkspaceLayoutProvider workspaceLayoutProvider,
            TaskFactory uiTaskFactory,
            TaskScheduler backgroundTaskScheduler,
            IWindowsTitleRegistry windowsTitleRegistry,
            ILogContextProvider logContextProvider)
        {
            _uiRepository = uiRepository;
            _windowsWatcher = windowsWatcher;
            _openTabsCommand = openTabsCommand;
            _workspaceLayoutProvider = workspaceLayoutProvider;
            _uiTaskFactory = uiTaskFactory;
            _backgroundTaskScheduler = backgroundTaskScheduler;
            _windowsTitleRegistry = windowsTitleRegistry;
            _logContextProvider = logContextProvider;
        }

        /// <summary>
        /// Both paths of OpenNewTabCore end in a WindowReadyDto, so this method only adds layout
        /// collection and scope handling on top.
        /// </summary>
        public Task<OpenNewAreaResponse> Execute(IWorkspaceManagerState state, TabDto newTab, UiKey nextTo)
        {
            var loggingScope = _logContextProvider.CreateCorrelationIdContext(initiator: nameof(OpenNewTabCommand));

            return OpenNewTabCore(state, newTab, nextTo)
                .ContinueWith(openTabTask =>
                {
                    WindowReadyDto windowReadyDto = openTabTask.Result;

                    // CollectWindowById returns a task, giving a nested task that Unwrap below
                    // flattens.
                    return _workspaceLayoutProvider.CollectWindowById(windowReadyDto.WindowKey).ContinueWith(
                        windowLayoutTask =>
                        {
                            WindowLayoutData windowLayoutData = windowLayoutTask.Result;

                            // In the strip path the first ready key is the new tab's component
                            // key, not the AreaId sent in.
                            return new OpenNewAreaResponse
                            {
                                AreaId = windowReadyDto.ReadyAreasKeys.First(),
                                WindowLayout = windowLayoutData.WindowDto,
                            };
                        });
                }, _backgroundTaskScheduler)
                .Unwrap(_backgroundTaskScheduler).ContinueWith(t =>
                {
                    loggingScope.Dispose();
                    return t.Result;
                });
        }

        private Task<WindowReadyDto> OpenNewTabCore(IWorkspaceManagerState state, TabDto newTab, UiKey nextTo)
        {
            Logger.Info($"Trying to open new area: {newTab.AreaId}, next to: {nextTo}");

            // All three lookups must succeed: nextTo as a component, that component's RegionKey as
            // the tab strip, and nextTo again as an IWindow; && stops at the first miss.
            if (_uiRepository.TryResolveController<IUiComponent>(nextTo, out var tabUiComponent) &&
                _uiRepository.TryResolveController<IUiComponent>(tabUiComponent.RegionKey, out var tabStripUiComponent) &&
                _uiRepository.TryResolveController<IWindow>(nextTo, out var window))
            {
                // The window key is captured before the tab opens, on the calling thread.
                UiKey windowKey = _windowsWatcher.GetComponent(window).ComponentKey;

                return _openTabsCommand.Execute(state, tabStripUiComponent, new[] { newTab })
                    .ContinueWith(tabTask =>
                    {
                        TabStripBuildContext result = tabTask.Result;

                        Logger.InfoFormat("Tab with areaId: {0} opened", newTab.AreaId);
                        foreach (var tab in result.Tabs)
                        {
                            tab.VisibilityController.Show();

                            // Activation of ActiveTab repeats for every tab in the loop; with a
                            // single new tab that is one call.
                            if (result.ActiveTab != null)
                            {
                                result.ActiveTab.Activate();
                            }
                        }

                        // Only one tab was passed to the open command, so Single expects exactly
                        // one build context and throws InvalidOperationException otherwise.
                        NotifyWindowChanged(result.Tabs.Single().TabUiComponent);

                        UiKey areaKey = result.Tabs.Single().TabUiComponent.ComponentKey;

                        return new WindowReadyDto()
                        {
                            WindowKey = windowKey,
                            ReadyAreasKeys = new[]
                            {
                                areaKey,
                            },
                        };
                    }, _uiTaskFactory.Scheduler);
            }

            // Fallback: the new tab becomes the only tab of a fresh window.
            Logger.Warn("Opening new tab: tab and/or tabStrip not found falling back to open window with single tab");
            // The window is given an empty id string and the tab takes AreaId as its string id,
            // with the incoming title and icon.
            var windowsBuilder = new WorkspaceBuilder()
                .WithWindow(string.Empty)
                .WithTab(newTab.AreaId.ToString())
                .WithTitle(newTab.Title)
                .WithIcon(newTab.Base64Icon);

            if (newTab.IsActive)
            {
                windowsBuilder.Activated();
            }

            // The builder describes exactly one window, which Single enforces.
            var windows = windowsBuilder.Workspace().Build().Windows;

            var windowDto = windows.Single();
            // The title returned by the registry replaces the built one before the window is
            // opened.
            windowDto.Title = _windowsTitleRegistry.CoerceAndSetRunning(windowDto.WindowId, windowDto.Title);

            // The state's own task is returned directly, so no show or window-changed step runs on
            // this path.
            return state.OpenNewWindow(windowDto);
        }

        /// <summary>
        /// Does nothing when the tab component has no window controller.
        /// </summary>
        private void NotifyWindowChanged(IUiComponent tabComponent)
        {
            if (tabComponent.TryGetController<IMagnetoWindowComponentController>(out var magnetoComponentController))
            {
                magnetoComponentController.SetWindowChangedFlag(true, $"new tab ['{tabComponent.ComponentKey}'] opened");
            }
        }
    }
}
