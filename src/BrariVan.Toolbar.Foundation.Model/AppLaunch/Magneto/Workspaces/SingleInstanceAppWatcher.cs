/*
 * Relaunches a single-window Magneto app in another area that shows the same app after the app
 * closes for any reason other than toolbar shutdown. A launch registers a per-instance state keyed
 * by the app instance id, and that state follows the area's descriptor. Desktop layout updates,
 * handled on the thread pool, release a state once its area is gone from the layout. The close
 * handler waits for that release, picks the best matching area and launches the app there. The
 * tracking dictionary is the only state these paths share, and the close path removes and disposes
 * its entry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents.EventMessages;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LayoutStream;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.PerWindowStorage;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.Workspaces;
using GarlaTro.Magneto.RemoteTabs.Contracts.FluentAPI;
using GarlaTro.Magneto.RemoteTabs.Contracts.Model;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces
{
    /// <summary>
    /// Initialize must run before any launch is tracked. Dispose, which also runs when the toolbar
    /// shuts down, ends every subscription and cancels pending relaunches.
    /// </summary>
    [ManualRegistration]
    internal class SingleInstanceAppWatcher : IToolbarApplicationService
    {
        private readonly IAppLaunchEventProvider _appLaunchEventProvider;
        private readonly IWindowsLayoutController _windowsLayoutController;
        private readonly IInAreaAppLauncher _inAreaAppLauncher;
        private readonly IToolbarContext _toolbarContext;
        private readonly IWindowsLayoutNotifier _windowsLayoutNotifier;
        private readonly ILegacyLayoutStreamProvider _layoutStreamProvider;

        /// <summary>
        /// Keys are AppInstanceId values, which are also compared with area ids taken from the
        /// layout. Entries are added on launch and removed only by the close handler.
        /// </summary>
        private readonly ConcurrentDictionary<string, AppInstanceState> _runningAppsToRelaunch =
            new ConcurrentDictionary<string, AppInstanceState>();

        /// <summary>
        /// Set to null on the first Dispose, so a later call, such as the shutdown handler after an
        /// explicit Dispose, skips it.
        /// </summary>
        private CompositeDisposable _disposable = new CompositeDisposable();
        private static readonly ILog Log = LogManager.GetLogger(typeof(SingleInstanceAppWatcher));

        public SingleInstanceAppWatcher(
            IAppLaunchEventProvider appLaunchEventProvider,
            IWindowsLayoutController windowsLayoutController,
            IInAreaAppLauncher inAreaAppLauncher,
            IToolbarContext toolbarContext,
            IWindowsLayoutNotifier windowsLayoutNotifier,
            ILegacyLayoutStreamProvider layoutStreamProvider
        )
        {
            _appLaunchEventProvider = appLaunchEventProvider;
            _windowsLayoutController = windowsLayoutController;
            _inAreaAppLauncher = inAreaAppLauncher;
            _toolbarContext = toolbarContext;
            _windowsLayoutNotifier = windowsLayoutNotifier;
            _layoutStreamProvider = layoutStreamProvider;
        }

        /// <summary>
        /// The layout stream is observed on the thread pool, so OnDesktopLayoutUpdated runs there
        /// rather than on the thread that publishes layouts.
        /// </summary>
        public Task Initialize()
        {
            _disposable.Add(_appLaunchEventProvider.AppClosedEvents
                .Where(message => message.LaunchMessage.IsSingleWindow && IsMagnetoApp(message.LaunchMessage))
                .Subscribe(OnSingleInstanceAppClosed)
            );

            _disposable.Add(_appLaunchEventProvider.LaunchedEvents
                .Where(message => message.LaunchMessage.IsSingleWindow && IsMagnetoApp(message.LaunchMessage))
                .Subscribe(OnSingleInstanceAppLaunched)
            );
            _disposable.Add(_layoutStreamProvider.DesktopLayoutStream
                .ObserveOn(ThreadPoolScheduler.Instance)
                .Subscribe(OnDesktopLayoutUpdated));
            _toolbarContext.ToolbarShuttingDown += OnToolbarShuttingDown;
            // Unhooking the shutdown handler is part of the composite, so Dispose removes it
            // together with the subscriptions.
            _disposable.Add(Disposable.Create(() =>
                {
                    _toolbarContext.ToolbarShuttingDown -= OnToolbarShuttingDown;
                }
            ));

            return TaskHelper.CompletedTask;
        }

        public void Dispose()
        {
            // Exchange disposes the composite at most once, even if Dispose races with the
            // shutdown event.
            Interlocked.Exchange(ref _disposable, null)?.Dispose();

            // Disposing a state cancels its layout awaiter, so a relaunch still waiting ends in
            // the TaskCanceledException branch and removes its own entry.
            foreach (var processObserving in _runningAppsToRelaunch.Values)
            {
                processObserving.Dispose();
            }
        }

        private static bool IsMagnetoApp(Applications.Contracts.ILaunchMessage message)
        {
            return message is Applications.Contracts.AppLaunch.Magneto.Web.IMagnetoWebAppLaunchMessage
                   || message is Applications.Contracts.AppLaunch.IMagnetoAppLaunchMessage;
        }

        private void OnSingleInstanceAppClosed(AppClosedEventMessage message)
        {
            // Apps closed by the toolbar on exit are never relaunched.
            if (message.AppClosingReason != AppClosingReason.ToolbarClosing)
            {
                OnSingleInstanceAppClosed(message.LaunchMessage);
            }
        }

        private void OnSingleInstanceAppLaunched(LaunchedEventMessage message)
        {
            // The state subscribes to closing notices for the area keyed by this instance id and
            // keeps the latest descriptor, which the relaunch later passes to the launcher.
            _runningAppsToRelaunch.TryAdd(message.LaunchMessage.AppInstanceId,
                new AppInstanceState(
                    _windowsLayoutNotifier.SubscribeAreaClosing(UiKey.Create(message.LaunchMessage.AppInstanceId))
                ));
        }

        private void OnSingleInstanceAppClosed(Applications.Contracts.ILaunchMessage launchMessage)
        {
            // Runs on the thread pool. Exceptions other than cancellation go to IgnoreAwait with
            // the logger and message.
            TaskHelper.IgnoreAwait(Task.Run(async () =>
            {
                var appAreaId = launchMessage.AppInstanceId;
                // An id not tracked at launch, or already handled, is ignored. Returning here
                // skips the finally below.
                if (!_runningAppsToRelaunch.TryGetValue(appAreaId, out var appInstanceState))
                {
                    return;
                }

                try
                {
                    // Waits until OnDesktopLayoutUpdated reports a layout without this area, or
                    // until Dispose cancels the awaiter.
                    var actualLayout = await appInstanceState.ActualLayoutAwaiter.Task;
                    var relaunchArea = FindRelaunchArea(launchMessage.AppKey, appAreaId, actualLayout);
                    if (relaunchArea.HasValue)
                    {
                        var result = await _inAreaAppLauncher.LaunchAppInArea(relaunchArea.Value,
                            appInstanceState.AppAreaDescriptor,
                            referrer:
                            LaunchReferrer.SingleInstanceAppRelaunch,
                            needsActivation: false);
                        if (result.Successfully)
                        {
                            _windowsLayoutController.PopulateAreaWithApp(relaunchArea.Value, launchMessage.AppKey);
                        }
                    }
                }
                catch (TaskCanceledException)
                {
                    Log.Warn($"Relaunch application {launchMessage.AppKey} cancelled.");
                }
                finally
                {
                    // Runs after success, no match and cancellation alike. Disposing also cancels
                    // the awaiter if it never got a result.
                    if (_runningAppsToRelaunch.TryRemove(appAreaId, out appInstanceState))
                    {
                        appInstanceState.Dispose();
                    }
                }
            }), Log, "Failed to handle single instance app close");
        }

        /// <summary>
        /// Looks in the first loaded workspace for tabs, other than the closed area, that the
        /// layout maps to the same app key. Returns the highest-rated one, or null when none match.
        /// </summary>
        private UiKey? FindRelaunchArea(string appKey, string previousAppAreaId,
                DesktopLayoutStreamUnit desktopLayoutStreamUnit)
        {
            var desktopDto = desktopLayoutStreamUnit.Workspaces.First(dto => !dto.IsUnloaded);
            // An area missing from AreaToAppKeyMapping never matches.
            bool AreaFilter(UiKey areaId) => areaId.ToString() != previousAppAreaId &&
                                             desktopLayoutStreamUnit.AreaToAppKeyMapping.TryGetValue(areaId.ToString(),
                                                 out var filterAppKey)
                                             && filterAppKey == appKey;

            // Windows are listed inactive first. OrderByDescending is stable, so among equal
            // ratings an area in an inactive window wins.
            var areas = FindArea(desktopDto.Windows.Where(dto => !dto.IsUnloaded).OrderBy(dto => dto.IsActive),
                AreaFilter);
            if (areas.Any())
            {
                Log.Debug(
                    $"Found {areas.Count} areas to relaunch at {appKey}:{Environment.NewLine}{String.Join(Environment.NewLine, areas)}");

                var areaWithContext = areas
                    .OrderByDescending(CalculateRating)
                    .First();
                Log.Info($"Relaunch at {appKey} {areas}");
                return areaWithContext.AreaId;
            }

            return null;
        }

        /// <summary>
        /// Completes the awaiter of each tracked instance whose area is no longer a tab in a loaded
        /// window of the first workspace. Tracked areas still present keep waiting for a later
        /// unit.
        /// </summary>
        private void OnDesktopLayoutUpdated(DesktopLayoutStreamUnit newUnit)
        {
            if (_runningAppsToRelaunch.Count > 0
                && newUnit != null
                && newUnit.Workspaces.Any())
            {
                // A snapshot of the keys, so entries added or removed during the loop don't change
                // it.
                var relaunchRequestsKeys = _runningAppsToRelaunch.Keys.ToList();
                var existingAreas = newUnit.Workspaces.First()
                    .Windows.Where(dto => !dto.IsUnloaded)
                    .SelectMany(dto => dto.GetTabs())
                    .Select(dto => dto.AreaId.ToString())
                    .Where(areaId => relaunchRequestsKeys.Contains(areaId));
                foreach (var requestKey in relaunchRequestsKeys.Where(areaId => !existingAreas.Contains(areaId)))
                {
                    // A finished relaunch may have removed the entry since the snapshot was taken.
                    if (_runningAppsToRelaunch.TryGetValue(requestKey, out var awaiter))
                    {
                        awaiter.ActualLayoutAwaiter.TrySetResultOnThreadPool(newUnit);
                    }
                }
            }
        }

        /// <summary>
        /// Collects every tab whose area id passes the filter, in window order and then tab order,
        /// with its window and tab kept for rating and logging.
        /// </summary>
        private List<AreaWithContext> FindArea(IEnumerable<WindowDto> windows, Func<UiKey, bool> filter)
        {
            var areaWithContexts = new List<AreaWithContext>();
            foreach (var window in windows)
            {
                foreach (var areaDto in window.GetTabs())
                {
                    if (filter(areaDto.AreaId))
                    {
                        areaWithContexts.Add(new AreaWithContext
                        {
                            AreaId = areaDto.AreaId,
                            Window = window,
                            Tab = areaDto
                        });
                    }
                }
            }

            return areaWithContexts;
        }

        /// <summary>
        /// Example: an active tab in an inactive window rates 2 and beats an inactive tab in the
        /// active window, which rates 1. An active tab in the active window rates 3.
        /// </summary>
        private int CalculateRating(AreaWithContext areaWithContext)
        {
            int rate = 0;
            if (areaWithContext.Tab.IsActive) rate += 2;
            if (areaWithContext.Window.IsActive) rate += 1;
            return rate;
        }

        private void OnToolbarShuttingDown(RegisterAsyncOperation registerAsyncOperation)
        {
            Dispose();
        }

        private class AreaWithContext
        {
            public UiKey AreaId { get; set; }
            public WindowDto Window { get; set; }
            public TabDto Tab { get; set; }

            public override string ToString()
            {
                return
                    $"Window: {nameof(Window.Title)}-{Window.Title}, {nameof(Window.WindowId)}-{Window.WindowId}, {nameof(Window.IsActive)}-{Window.IsActive}. Tab: {nameof(Tab.Title)}{Tab.Title}, {nameof(Tab.IsActive)}{Tab.IsActive}. AreaId: {AreaId}";
            }
        }

        /// <summary>
        /// Holds the latest descriptor from the area-closing stream and a one-shot source for the
        /// first layout without the area. Dispose ends the subscription once and cancels the
        /// source; cancelling does nothing if the source already has a result.
        /// </summary>
        private class AppInstanceState : IDisposable
        {
            private IDisposable _disposable;

            public AppInstanceState(IObservable<AppAreaDescriptor> appAreaDescriptorStreamObservable)
            {
                _disposable =
                    appAreaDescriptorStreamObservable.Subscribe(descriptor => { AppAreaDescriptor = descriptor; });
                ActualLayoutAwaiter = new TaskCompletionSource<DesktopLayoutStreamUnit>();
            }

            /// <summary>
            /// Stays null until the stream emits. The relaunch uses whatever value it holds at that
            /// moment.
            /// </summary>
            public AppAreaDescriptor AppAreaDescriptor { get; private set; }

            public TaskCompletionSource<DesktopLayoutStreamUnit> ActualLayoutAwaiter { get; private set; }

            public void Dispose()
            {
                Interlocked.Exchange(ref _disposable, null)?.Dispose();
                ActualLayoutAwaiter?.TrySetCanceled();
            }
        }
    }
}
