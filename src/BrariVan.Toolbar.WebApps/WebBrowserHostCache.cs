/*
 * Keeps one running browser host per engine descriptor. It starts a host on first request and
 * drops it when the host process exits. GetHost runs start-up through the task cache, keyed by
 * host address. Start-up reuses a host already in the initialized dictionary, or asks the factory
 * for a new one. It then stores the new host, subscribes to its renderer crashes and watches its
 * Exited task on the thread pool. Host exits and renderer crashes are reported through
 * InternalComponentCrashed. Toolbar shutdown cancels pending creations and closes every cached
 * host, and preference updates are forwarded to each cached host.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.LogShipping;
using BrariVan.Toolbar.Foundation.Preferences;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.WebApps
{
    [ManualRegistration]
    internal sealed class WebBrowserHostCache : IWebBrowserHostCache, IInternalComponentCrashReporter
    {
        private readonly IWebBrowserHostFactory _webBrowserHostFactory;
        private readonly IToolbarContext _toolbarContext;
        private readonly IWebBrowserHostCrashHandler _webBrowserHostCrashHandler;
        private readonly Foundation.Model.PreferencesService.IPreferencesManager _preferencesManager;

        /// <summary>
        /// Holds only hosts whose factory Create has completed. The exit watcher in
        /// CreateHostAdaptor removes an entry when its process ends, and both
        /// GetBrowserHostByBrowserId and shutdown read this dictionary.
        /// </summary>
        private readonly ConcurrentDictionary<BrowserEngineDescriptor, IWebBrowserHost> _initializedHostsCache = new ConcurrentDictionary<BrowserEngineDescriptor, IWebBrowserHost>();
        /// <summary>
        /// Start-up tasks that GetHost looks up by host address string, not by descriptor object.
        /// </summary>
        private readonly TaskCache<IWebBrowserHost, IProgressStatus> _browserInitTaskCache = new TaskCache<IWebBrowserHost, IProgressStatus>();
        /// <summary>
        /// Cancelled once, on toolbar shutdown, and linked into every factory Create call so that
        /// host creations still in flight are stopped.
        /// </summary>
        private readonly CancellationTokenSource _shutdownCancellation = new CancellationTokenSource();

        /// <summary>
        /// Starts with an empty handler, so the raise sites call it without a null check even when
        /// nobody has subscribed.
        /// </summary>
        public event Action<ComponentCrashInfo> InternalComponentCrashed = info => { };

        public WebBrowserHostCache(IWebBrowserHostFactory webBrowserHostFactory,
                                   IToolbarContext toolbarContext,
                                   IWebBrowserHostCrashHandler webBrowserHostCrashHandler,
                                   Foundation.Model.PreferencesService.IPreferencesManager preferencesManager)
        {
            _webBrowserHostFactory = webBrowserHostFactory;
            _toolbarContext = toolbarContext;
            _webBrowserHostCrashHandler = webBrowserHostCrashHandler;
            // Unsubscribed again inside OnToolbarShutdown, so the handler runs at most once per
            // subscription.
            _toolbarContext.ToolbarShutdown += OnToolbarShutdown;
            _preferencesManager = preferencesManager;
            _preferencesManager.PreferenceUpdated += PreferencesManagerOnPreferenceUpdated;
        }


        public async Task<IWebBrowserHost> GetHost(BrowserEngineDescriptor browserEngineDescriptor, IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
        {
            // The key comes from the host address, so two descriptors that map to the same address
            // share one start-up entry.
            var cacheKey = WebBrowserServiceAddresses.GetHostAddress(browserEngineDescriptor);
            var host = await _browserInitTaskCache.GetOrStart(cacheKey, (ct, p) => GetHostInternal(browserEngineDescriptor, p, ct), cancellationToken, progress).ConfigureAwait(false);
            return host!;
        }


        public IWebBrowserHost? GetBrowserHostByBrowserId(int browserId)
        {
            // Linear scan over the cached hosts that returns the first one claiming the id. It
            // returns null when no host claims the id or the cache is empty.
            foreach (var entry in _initializedHostsCache.Values)
            {
                if (entry.HasBrowserWithId(browserId))
                {
                    return entry;
                }
            }

            return null;
        }


        private async Task<IWebBrowserHost> GetHostInternal(BrowserEngineDescriptor browserEngineDescriptor, IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
        {
            // Only when no host is cached for this descriptor is a new process created through the
            // factory.
            if (!_initializedHostsCache.TryGetValue(browserEngineDescriptor, out var host))
            {
                host = await CreateHostAdaptor(browserEngineDescriptor, progress, cancellationToken).ConfigureAwait(false);
            }

            return host;
        }


        private async Task<IWebBrowserHost> CreateHostAdaptor(BrowserEngineDescriptor browserType, IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
        {
            // Creation stops when either toolbar shutdown or the caller's token is cancelled. The
            // linked source is disposed when this method returns, after Create has finished.
            using var linkedCancellation = CancellationTokenSource.CreateLinkedTokenSource(_shutdownCancellation.Token, cancellationToken);
            Log.Debug($"Create host for {browserType} ,host address {WebBrowserServiceAddresses.GetHostAddress(browserType)}");
            var adaptor = await _webBrowserHostFactory.Create(browserType, progress, linkedCancellation.Token).ConfigureAwait(false);

            // Replaces any existing entry for this descriptor with the newly created host.
            _initializedHostsCache.AddOrUpdate(browserType, adaptor, (r, e) => adaptor);

            adaptor.RendererCrashed += OnBrowserRendererCrashed;

            // Fire-and-forget watcher that awaits the host's exit code, reports it, and removes
            // the entry in finally. The entry is therefore removed even if exit handling throws.
            TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(
                                       async () =>
                                       {
                                           try
                                           {
                                               var exitCode = await adaptor.Exited.ConfigureAwait(false);
                                               // Runs before the finally block's TryRemove, so
                                               // HandleHostExit can still find the host in the
                                               // dictionary and unsubscribe from it.
                                               HandleHostExit(browserType, exitCode);
                                           }
                                           catch (Exception exc)
                                           {
                                               Log.ErrorFormat("Exception while handling exit of host process {0}", exc, browserType);
                                           }
                                           finally
                                           {
                                               _initializedHostsCache.TryRemove(browserType, out _);
                                           }
                                       }));

            return adaptor;
        }


        private void OnBrowserRendererCrashed(int browserId, string appKey, BrowserEngineDescriptor engineDescriptor, WebBrowserRendererCrashInfoDto crashInfoDto)
        {
            // The process name is built from the engine type, e.g. Chromium gives
            // "AutobahnChromiumRenderer.exe". The log request ties the crash to the renderer's
            // process id and the app key.
            InternalComponentCrashed(new ComponentCrashInfo
                                     {
                                         ProcessName = $"Autobahn{engineDescriptor.Type}Renderer.exe",
                                         AppKey = appKey,
                                         Reason = crashInfoDto.Reason,
                                         Version = engineDescriptor.VersionAlias,
                                         Context = crashInfoDto.FailedUrl,
                                         LogRequests = LogRequestHelper.GetWebAppCorrelatedLogRequest(engineDescriptor, crashInfoDto.ProcessId, appKey)
                                     });
        }


        private void OnToolbarShutdown(RegisterAsyncOperation registerTask)
        {
            // Detaching first keeps a repeated shutdown notification from cancelling and closing
            // twice.
            _toolbarContext.ToolbarShutdown -= OnToolbarShutdown;
            Log.InfoFormat("Handling Toolbar shutdown");
            // Cancelling before closing stops host creations in progress, so they do not add hosts
            // after the close pass has started.
            _shutdownCancellation.Cancel();

            // The registered operation reads the cached hosts when it runs, closes each one on the
            // thread pool in parallel, and completes when all closes finish.
            registerTask(async () => { await TaskHelper.WhenAll(_initializedHostsCache.Values.Select(host => TaskHelper.ScheduleOnThreadPool(() => CloseHost(host)))).ConfigureAwait(false); });
        }


        private void HandleHostExit(BrowserEngineDescriptor browserEngineDescriptor, int exitCode)
        {
            // The host may already be gone from the dictionary, so the handler is detached only
            // when it is found.
            if (_initializedHostsCache.TryGetValue(browserEngineDescriptor, out var host))
            {
                host.RendererCrashed -= OnBrowserRendererCrashed;
            }

            // Three outcomes. Outside shutdown, any exit, even code 0, counts as a crash: it is
            // logged as an error, passed to the crash handler and raised as an event. During
            // shutdown, a nonzero code only logs a warning and raises the event. During shutdown,
            // code 0 is just logged.
            if (!_toolbarContext.IsShuttingDown)
            {
                Log.ErrorFormat("Browser host process {0} exited unexpectedly with code {1}.", browserEngineDescriptor, exitCode);

                _webBrowserHostCrashHandler.OnWebBrowserHostCrashed(browserEngineDescriptor, exitCode);
                RaiseWebEngineCrashed(browserEngineDescriptor, exitCode);
            }
            else if (exitCode != 0)
            {
                Log.WarnFormat("Browser host {0} exited with error code {1}", browserEngineDescriptor, exitCode);
                RaiseWebEngineCrashed(browserEngineDescriptor, exitCode);
            }
            else
            {
                Log.InfoFormat("Browser host {0} exited with code {1}", browserEngineDescriptor, exitCode);
            }
        }


        private void RaiseWebEngineCrashed(BrowserEngineDescriptor browserEngineDescriptor, int exitCode)
        {
            // Reports the host process itself, e.g. "AutobahnChromiumHost.exe" for Chromium, with
            // the exit code instead of a renderer reason.
            InternalComponentCrashed(new ComponentCrashInfo
                                     {
                                         ProcessName = $"Autobahn{browserEngineDescriptor.Type}Host.exe",
                                         AppKey = GetWebEngineAppKey(browserEngineDescriptor.Type),
                                         ExitCode = exitCode,
                                         Version = browserEngineDescriptor.VersionAlias,
                                         LogRequests = LogRequestHelper.GetWebEngineLogRequest(browserEngineDescriptor)
                                     });
        }


        private static string GetWebEngineAppKey(Foundation.Configuration.AppLaunch.Web.BrowserEngineType type)
        {
            // Passes false to the mapper, whereas the launch parameters provider passes true for
            // the same engine type.
            return WebBrowserHostAppKeyMapper.GetHostAppKey(type, false);
        }


        /// <summary>
        /// Cancellation and other errors are logged, not thrown, so one failing host cannot fault
        /// the shutdown's WhenAll over all hosts.
        /// </summary>
        private static async Task CloseHost(IWebBrowserHost host)
        {
            try
            {
                Log.InfoFormat("Closing host {0}", host.Engine);
                await host.Exit().ConfigureAwait(false);
            }
            catch (OperationCanceledException e)
            {
                Log.InfoFormat("{0} host launch: Operation canceled - {1}", host.Engine, e.Message);
            }
            catch (Exception e)
            {
                Log.WarnFormat("{0}: Exception on shutting down - {1}", host.Engine, e);
            }
        }


        private void PreferencesManagerOnPreferenceUpdated(PreferenceUpdateDto update)
        {
            // The combined task is not awaited, so the event handler returns at once while the
            // hosts are notified in parallel on the thread pool.
            TaskHelper.WhenAll(_initializedHostsCache.Values.Select(x => TaskHelper.ScheduleOnThreadPool(() => NotifyPreferenceUpdated(x, update)))).ConfigureAwait(false);
        }


        private void NotifyPreferenceUpdated(IWebBrowserHost host, PreferenceUpdateDto update)
        {
            host.NotifyPreferenceUpdated(update);
        }

        private static readonly ILog Log = LogManager.GetLogger<WebBrowserHostCache>();
    }
}
