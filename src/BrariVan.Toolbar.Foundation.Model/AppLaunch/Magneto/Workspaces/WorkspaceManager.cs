using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.Workspaces;
using GarlaTro.Core.Wcf.Infrastructure;
using GarlaTro.Magneto.RemoteTabs.Contracts;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// The toolbar's side of the Magneto workspace: asks the host's workspace service (over its IPC
    /// channel) to open, close, save and share windows, keeps the per-window layouts in step, and
    /// launches the apps of the areas the host reports ready.
    /// </summary>
    [ManualRegistration]
    internal sealed class WorkspaceManager : IWorkspaceManager, IDefaultAppStateConsumer, IWorkspaceNotifier
    {
        private static readonly ILog Log = LogManager.GetLogger<WorkspaceManager>();

        private readonly Lazy<IChannelOperationProvider<IWorkspaceService>> _workspaceService;
        private readonly IWindowsLayoutController _windowsLayoutController;
        private readonly Lazy<ILayoutController> _layoutController;
        private readonly Lazy<IInAreaAppLauncher> _inAreaAppLauncher;
        private readonly ILongLivingOperationsPool _operationsPool;

        // Areas the host is asked to open, with the referrer their app is launched with.
        private readonly ConcurrentDictionary<UiKey, LaunchReferrer> _areaReferrers = new ConcurrentDictionary<UiKey, LaunchReferrer>();
        // Areas whose window is opened for a launch already under way, which puts its app in them.
        private readonly ConcurrentDictionary<UiKey, string> _preparedAreas = new ConcurrentDictionary<UiKey, string>();

        public WorkspaceManager(
            IServiceChannelOperationProviderFactory channelOperationProviderFactory,
            IIpcDescriptor ipcDescriptor,
            IMagnetoSettingsProvider magnetoSettingsProvider,
            IWindowsLayoutController windowsLayoutController,
            Lazy<ILayoutController> layoutController,
            Lazy<IInAreaAppLauncher> inAreaAppLauncher,
            ILongLivingOperationsPool operationsPool)
        {
            _workspaceService = new Lazy<IChannelOperationProvider<IWorkspaceService>>(() => channelOperationProviderFactory.Create<IWorkspaceService>(
                ipcDescriptor.GetWorkspaceChannelAddress(magnetoSettingsProvider.GetMagnetoHostId()), ipcDescriptor.Binding));
            _windowsLayoutController = windowsLayoutController;
            _layoutController = layoutController;
            _inAreaAppLauncher = inAreaAppLauncher;
            _operationsPool = operationsPool;
        }

        public event Action<UiKey[]> AreasReady;

        public event Action<UiKey, bool> AreaLoaded;

        public void ActivateWindow(UiKey windowId) => Call(s => s.ActivateWindow(windowId));

        public void DeleteWindow(UiKey windowId) => Call(s => s.DeleteWindow(windowId));

        public void BringWorkspaceToFront(UiKey workspaceId) => ActivateWindow(workspaceId);

        public void SaveWorkspace()
        {
            _operationsPool.ExecuteAsync(() => Call(s => s.RequestSaveWorkspace()), id => true, cancelOperation: id => Call(s => s.CancelOperation(id)))
                .IgnoreAwait(Log, "Failed to save the workspace");
        }

        public Task<bool> ExitWorkspace(bool requestShutdown)
        {
            return _operationsPool.ExecuteAsync(
                () => Call(s => s.RequestExitWorkspace(requestShutdown)),
                id => Call(s => s.EndExitWorkspace(id)),
                cancelOperation: id => Call(s => s.CancelOperation(id)));
        }

        public async Task<IEnumerable<WindowLayoutData>> DumpWorkspaces()
        {
            return await CallAsync((s, callback) => s.BeginDumpAsync(callback, null), (s, result) => s.EndDumpAsync(result));
        }

        public async Task<WindowReadyDto> OpenNewTab(TabDto tab, UiKey nextTo, string appKey)
        {
            return AreaOpened(await CallAsync((s, callback) => s.BeginOpenNewTabAsync(tab, nextTo, new AppInfo { AppType = appKey }, callback, null), (s, result) => s.EndOpenNewTabAsync(result)), appKey);
        }

        public async Task<WindowReadyDto> OpenNewArea(TabDto area, UiKey relativeTo, bool keepHostSize, int relativePercentage, NewAreaTarget target, string appKey)
        {
            var request = new OpenNewAreaRequest
            {
                Area = area,
                RelativeTo = relativeTo,
                KeepHostSize = keepHostSize,
                RelativePercentage = relativePercentage,
                Target = target,
                AppInfo = new AppInfo { AppType = appKey }
            };
            return AreaOpened(await CallAsync((s, callback) => s.BeginOpenNewAreaAsync(request, callback, null), (s, result) => s.EndOpenNewAreaAsync(result)), appKey);
        }

        public async Task OpenNewWindow(UiKey newTabAreaId, System.Windows.Size size, string title, LaunchReferrer launchReferrer, string appKey, bool maximized = false, bool isTopmost = false)
        {
            var window = new WindowDto
            {
                WindowId = UiKey.Create(),
                Size = size,
                Title = title,
                WindowState = maximized ? System.Windows.WindowState.Maximized : System.Windows.WindowState.Normal,
                IsTopmost = isTopmost,
                PartsHolder = new TabsAreaDto { DockableId = UiKey.Create(), Tabs = new[] { new TabDto { AreaId = newTabAreaId, Title = title, IsActive = true, IsSelected = true } } }
            };
            var running = new WindowLayoutItem { Dto = window };
            running.AreaToAppKeyMapping[newTabAreaId.ToString()] = appKey;
            _windowsLayoutController.RegisterWindow(running, null);
            _preparedAreas[newTabAreaId] = appKey;

            await Open(new OpenWindowsRequest { RunningWindows = new[] { window }, StealFocus = true }, launchReferrer).Requested;
        }

        public Task<IOpeningWindowsState> MergeWorkspace(WorkspaceDto workspaceDto, KeyValuePair<string, string>[] areaToAppKeyMapping,
            KeyValuePair<string, string>[] areaToInnerLayoutMap, LaunchReferrer referrer)
        {
            var appKeys = areaToAppKeyMapping.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            var innerLayouts = areaToInnerLayoutMap.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            var windows = workspaceDto.Windows.Select(window =>
            {
                var areas = window.GetTabs().Select(tab => tab.AreaId.ToString()).ToArray();
                return new WindowLayoutItem
                {
                    Dto = window,
                    AreaToAppKeyMapping = appKeys.GetDictionarySubset(areas),
                    AreaToInnerLayoutMapping = innerLayouts.GetDictionarySubset(areas)
                };
            }).ToArray();

            return Task.FromResult(OpenRegisteredWindows(windows.Select(w => Tuple.Create(w, WindowOpenType.Running)).ToList(), referrer));
        }

        public Task<IOpeningWindowsState> MergeWindows(List<Tuple<WindowLayoutItem, WindowOpenType>> windows)
        {
            return Task.FromResult(OpenRegisteredWindows(windows, LaunchReferrer.ShareLayout));
        }

        public async Task OnWindowsReady(WindowReadyDto[] windows)
        {
            AreasReady?.Invoke(windows.SelectMany(w => w.ReadyAreasKeys).ToArray());

            var launches = new List<Task>();
            foreach (var window in windows)
            {
                foreach (var areaId in window.ReadyAreasKeys)
                {
                    var referrer = _areaReferrers.TryRemove(areaId, out var r) ? r : LaunchReferrer.ActivateSaved;
                    if (_preparedAreas.TryRemove(areaId, out _))
                    {
                        continue;
                    }

                    var descriptor = _windowsLayoutController.GetWindowToRun(window.WindowKey)?.GetAreaDescriptor(areaId.ToString());
                    launches.Add(LaunchInArea(areaId, descriptor, referrer, needsActivation: false));
                }
            }

            await Task.WhenAll(launches);
        }

        /// <summary>
        /// The host prepares an empty tab when the user adds one; it shows the apps to choose from.
        /// </summary>
        public Task OnNewTabPrepared(UiKey newTabAreaId, bool activate) => _inAreaAppLauncher.Value.ShowNavigationScreen(newTabAreaId, activate);

        public Task<IOpeningWindowsState> OpenWindows(OpenWindowsRequest request, LaunchReferrer referrer) => Task.FromResult(Open(request, referrer));

        /// <summary>
        /// The areas of the running windows are launched with the referrer once the host reports them
        /// ready; the titles the host gives the opened windows are kept.
        /// </summary>
        private IOpeningWindowsState Open(OpenWindowsRequest request, LaunchReferrer referrer)
        {
            var running = (request.RunningWindows ?? Enumerable.Empty<WindowDto>()).ToArray();
            foreach (var tab in running.SelectMany(w => w.GetTabs()))
            {
                _areaReferrers[tab.AreaId] = referrer;
            }

            _windowsLayoutController.TouchOpeningWindows(running.Select(w => w.WindowId));
            var requesting = Task.Run(async () =>
            {
                var titles = Call(s => s.OpenWindows(request));
                if (titles != null && titles.Count > 0)
                {
                    await _windowsLayoutController.RenameWindows(titles);
                }
            });
            return new OpeningWindowsState(this, running, requesting);
        }

        public void OpenSavedDesktopLayout()
        {
            _layoutController.Value.RevertLayout().IgnoreAwait(Log, "Failed to open the saved layout");
        }

        public void SetRibbonWindowAvailabilityStatus(RibbonWindowAvailabilityStatus status) => Call(s => s.SetRibbonWindowAvailabilityStatus(status));

        public Task<WindowDto> GetWindowToRun(UiKey windowId) => Task.FromResult(_windowsLayoutController.GetWindowToRun(windowId)?.Dto);

        public void PinWindow(UiKey windowId)
        {
            var pin = _windowsLayoutController.PinWindow(windowId);
            Call(s => s.UpdatePinnedState(new Dictionary<UiKey, PinnedDto> { { windowId, pin } }));
        }

        public void UnpinWindow(UiKey windowId)
        {
            _windowsLayoutController.UnpinWindow(windowId);
            Call(s => s.UpdatePinnedState(new Dictionary<UiKey, PinnedDto> { { windowId, null } }));
        }

        public void ChangeWindowPinnedOrder(UiKey windowId, int newPinnedIndex)
        {
            var shifted = _windowsLayoutController.ChangeWindowPinnedOrder(windowId, newPinnedIndex);
            Call(s => s.UpdatePinnedState(shifted));
        }

        public Task<IEnumerable<UiKey>> SaveWindows(UiKey[] windowIds)
        {
            return Task.Run(() =>
            {
                foreach (var windowId in windowIds)
                {
                    Call(s => s.SaveWindow(windowId));
                }

                return (IEnumerable<UiKey>)windowIds;
            });
        }

        public void RegisterNewAppInArea(UiKey areaId, string appKey)
        {
            _windowsLayoutController.PopulateAreaWithApp(areaId, appKey);
            Call(s => s.RegisterAreaAppType(areaId, new AppInfo { AppType = appKey }));
        }

        public void SetSecondaryLoginMagnetoUiState(SecondaryLoginStatusDto statusDto) => Call(s => s.SetSecondaryLoginStatus(statusDto));

        public void ForceDeleteWindows(UiKey[] windowIds) => Call(s => s.ForceDeleteWindows(windowIds));

        public void CloseWindow(UiKey windowId, bool force) => Call(s => s.CloseWindow(windowId, force));

        public void SetRunningWindowsEnabledState(bool isEnabled) => Call(s => s.SetRunningWindowsEnabledState(isEnabled));

        public void CloseTab(UiKey areaId, bool force) => Call(s => s.CloseTab(areaId, force));

        public void CloseOtherTabs(UiKey areaId, bool force) => Call(s => s.CloseOtherTabs(areaId, force));

        public void ShareWindow(UiKey windowId, bool isRunning)
        {
            if (isRunning)
            {
                Call(s => s.ShareRunningWindow(windowId));
                return;
            }

            var saved = _windowsLayoutController.GetSavedWindows(w => w.Dto.WindowId == windowId).FirstOrDefault();
            if (saved == null)
            {
                Log.Warn($"Cannot share unknown saved window {windowId}");
                return;
            }

            Call(s => s.ShareSavedWindow(windowId, ToLayoutData(saved)));
        }

        public void RenameWindow(UiKey windowId, bool isRunning)
        {
            CallAsync((s, callback) => s.BeginRenameWindowAsync(windowId, !isRunning, callback, null), (s, result) => s.EndRenameWindowAsync(result))
                .IgnoreAwait(Log, "Failed to rename window {0}", windowId);
        }

        public Task UpdateLayouts(IDictionary<UiKey, string> layouts) => Task.Run(() => Call(s => s.UpdateLayouts(layouts)));

        public Task SetCurrentLayout(UiKey id, string name) => Task.Run(() => Call(s => s.SetCurrentLayout(id, name)));

        public async Task<IOpeningWindowsState> LoadLayout(UiKey id)
        {
            var windows = await _layoutController.Value.GetSavedLayoutWindows(id);
            var layout = await _layoutController.Value.SetCurrentLayout(id);
            await SetCurrentLayout(id, layout?.Name);
            return OpenRegisteredWindows(windows.Select(w => Tuple.Create(w, WindowOpenType.RunningAndSaved)).ToList(), LaunchReferrer.RestoreLayout);
        }

        public async Task LoadNewLayout(string name)
        {
            var layout = await _layoutController.Value.CreateLayout(name);
            await _layoutController.Value.SetCurrentLayout(layout.Id);
            await SetCurrentLayout(layout.Id, layout.Name);
        }

        public async Task<UiKey> LayoutSavedAs(UiKey id, string saveAsName)
        {
            var copy = await _layoutController.Value.CopyLayout(id, saveAsName);
            return copy.Id;
        }

        public void RequestLayoutSwitch(UiKey id) => Call(s => s.RequestLayoutSwitch(id));

        public void RequestLayoutSaveAs(UiKey id) => Call(s => s.RequestLayoutSaveAs(id));

        public void RequestLayoutRename(UiKey id) => Call(s => s.RequestLayoutRename(id));

        public void RequestLayoutDelete(UiKey id) => Call(s => s.RequestLayoutDelete(id));

        public void ShareLayout(UiKey id)
        {
            _layoutController.Value.GetSavedLayoutWindows(id).ContinueWith(windows =>
                    Call(s => s.RequestSavedLayoutSharing(id, windows.Result.Select(ToLayoutData).ToArray())), TaskContinuationOptions.OnlyOnRanToCompletion)
                .IgnoreAwait(Log, "Failed to share layout {0}", id);
        }

        public void RequestLayoutReload() => Call(s => s.RequestLayoutReload());

        public void RegisterDefaultLayout(UiKey areaId, string defaultLayout)
        {
            var windowId = _windowsLayoutController.GetRunningTabsInfoByIds(new HashSet<UiKey> { areaId }, (window, tab) => window.WindowId);
            if (windowId.TryGetValue(areaId, out var id))
            {
                var running = _windowsLayoutController.GetWindowToRun(id);
                if (running != null)
                {
                    running.DefaultLayouts[areaId.ToString()] = defaultLayout;
                    return;
                }
            }

            Log.Warn($"Cannot register default layout of unknown area {areaId}");
        }

        /// <summary>
        /// Registers each window as running, saved or both, and asks the host to open them.
        /// </summary>
        private IOpeningWindowsState OpenRegisteredWindows(List<Tuple<WindowLayoutItem, WindowOpenType>> windows, LaunchReferrer referrer)
        {
            foreach (var window in windows)
            {
                var running = window.Item2 == WindowOpenType.Saved ? null : window.Item1;
                var saved = window.Item2 == WindowOpenType.Running ? null : window.Item1.MakeCopy();
                _windowsLayoutController.RegisterWindow(running, saved);
            }

            var request = new OpenWindowsRequest
            {
                RunningWindows = windows.Where(w => w.Item2 != WindowOpenType.Saved).Select(w => w.Item1.Dto).ToArray(),
                SavedWindows = windows.Where(w => w.Item2 != WindowOpenType.Running).Select(w => w.Item1.Dto).ToArray()
            };
            return Open(request, referrer);
        }

        /// <summary>
        /// The host answers a new tab or area with the area and its window's layout: the window
        /// keeps the area, whose app the caller launches into it.
        /// </summary>
        private WindowReadyDto AreaOpened(OpenNewAreaResponse response, string appKey)
        {
            _windowsLayoutController.AddAreaToWindow(response.WindowLayout.WindowId, response.WindowLayout, response.AreaId, appKey);
            return new WindowReadyDto { WindowKey = response.WindowLayout.WindowId, ReadyAreasKeys = new[] { response.AreaId } };
        }

        private async Task LaunchInArea(UiKey areaId, AppAreaDescriptor descriptor, LaunchReferrer referrer, bool needsActivation)
        {
            var loaded = false;
            try
            {
                loaded = (await _inAreaAppLauncher.Value.LaunchAppInArea(areaId, descriptor, referrer, needsActivation)).Successfully;
            }
            catch (Exception e)
            {
                Log.Error($"Failed to launch the app of area {areaId}", e);
            }

            AreaLoaded?.Invoke(areaId, loaded);
        }

        private static WindowLayoutData ToLayoutData(WindowLayoutItem window) =>
            new WindowLayoutData(window.Dto, window.AreaToInnerLayoutMapping
                .Select(kvp => new SerializedRemoteAreaLayout(UiKey.Create(kvp.Key), kvp.Value)).ToArray());

        private void Call(Action<IWorkspaceService> call)
        {
            using (var operation = _workspaceService.Value.CreateOperation())
            {
                call(operation.GetService());
            }
        }

        private T Call<T>(Func<IWorkspaceService, T> call)
        {
            using (var operation = _workspaceService.Value.CreateOperation())
            {
                return call(operation.GetService());
            }
        }

        private async Task<T> CallAsync<T>(Func<IWorkspaceService, AsyncCallback, IAsyncResult> begin, Func<IWorkspaceService, IAsyncResult, T> end)
        {
            using (var operation = _workspaceService.Value.CreateOperation())
            {
                var service = operation.GetService();
                return await Task.Factory.FromAsync((callback, state) => begin(service, callback), result => end(service, result), null);
            }
        }
    }
}
