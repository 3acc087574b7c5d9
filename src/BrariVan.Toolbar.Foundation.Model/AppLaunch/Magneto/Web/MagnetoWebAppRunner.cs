/*
 * Launches a web app of this kind by starting two jobs on the thread pool at once: the bundle,
 * through the bundle repository, and the out-of-process web browser, through the browser launcher.
 * Run waits for the bundle, then for the browser. It then builds the running application from the
 * message and the bundle, launches the bundle's entry point and finally hands the browser to the
 * running app. The browser job also keeps a details cache keyed by the app instance id: it clears
 * the entry before launching, stores a descriptor on success or the exception on failure, and
 * removes the entry when the browser closes. If any stage of Run throws, the browser is
 * force-closed in the background and the exception is rethrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Bundle;
using BrariVan.Toolbar.Foundation.Progress;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web
{
    internal sealed class MagnetoWebAppRunner : IMagnetoWebAppRunner
    {
        private static readonly ILog Log = LogManager.GetLogger<MagnetoWebAppRunner>();
        
        private readonly IMagnetoBundleRepository _magnetoBundleRepository;
        private readonly IMagnetoWebAppDetailsCache _magnetoWebAppDetailsCache;
        private readonly IToolbarContext _toolbarContext;
        private readonly IMagnetoWebRunningAppFactory _magnetoRunningAppFactory;
        private readonly IWebBrowserAppLauncher _webBrowserAppLauncher;

        public MagnetoWebAppRunner(
            IMagnetoBundleRepository magnetoBundleRepository,
            IMagnetoWebAppDetailsCache magnetoWebAppDetailsCache,
            IToolbarContext toolbarContext,
            IMagnetoWebRunningAppFactory magnetoRunningAppFactory, 
            IDesktopShellProgressFactory desktopShellProgressFactory,
            IWebBrowserAppLauncher webBrowserAppLauncher)
        {
            _magnetoBundleRepository = magnetoBundleRepository;
            _magnetoWebAppDetailsCache = magnetoWebAppDetailsCache;
            _toolbarContext = toolbarContext;
            _magnetoRunningAppFactory = magnetoRunningAppFactory;
            _webBrowserAppLauncher = webBrowserAppLauncher;
        }

        public async Task<IRunningApplication> Run(
            ILaunchMessage launchMessage, 
            IProgress<IProgressStatus> progress, 
            CancellationToken cancellationToken,
            IPerformanceMonitor perfMonitor)
        {
            // Any other message type, and null, is rejected by Argument.Require before progress is
            // reported or anything is launched.
            var magnetoWebAppLaunchMessage = launchMessage as IMagnetoWebAppLaunchMessage;
            Argument.Require(magnetoWebAppLaunchMessage != null, "launchMessage", "launchMessage must be of type IMagnetoWebAppLaunchMessage");
            // Both are declared outside the try so the catch block can tell how far the browser
            // launch got.
            IWebBrowserApp webBrowserApp = null;
            Task<IWebBrowserApp> launchWebBrowserAppTask = null;
            try
            {
                progress.Report(ProgressStatus.Initializing);
                Log.InfoFormat("Launching magneto web app '{0}' with url '{1}'", magnetoWebAppLaunchMessage.AppKey, magnetoWebAppLaunchMessage.LocationUrl);

                var launchBundleTask = TaskHelper.SuppressNonAwaitedExceptions(TaskHelper.RunOnThreadPool(() => LaunchBundle(magnetoWebAppLaunchMessage, progress, cancellationToken), cancellationToken));
                // Browser progress is forwarded only once the bundle task has finished. While the
                // bundle is still launching, the caller sees only the bundle's reports and the two
                // streams never interleave. Browser reports made earlier are dropped, not queued.
                var notClashingProgress = new InlineProgress<IProgressStatus>(value =>
                {
                    if (launchBundleTask.IsCompleted)
                    {
                        progress.Report(value);
                    }
                });
                launchWebBrowserAppTask = TaskHelper.SuppressNonAwaitedExceptions(TaskHelper.RunOnThreadPool(() => LaunchWebBrowserApp(magnetoWebAppLaunchMessage, notClashingProgress, cancellationToken), cancellationToken));
                // The bundle result is awaited first, under the cancellation token, while the
                // browser task keeps running. The time recorded next therefore covers both
                // launches overlapping.
                var runningWebBundle = await TaskHelper.WithWaitCancellation(launchBundleTask, cancellationToken).ConfigureAwait(false);
                perfMonitor.RecordStep("Launching magneto web bundle and out-of-process web browser");

                // Any extra time the browser needs after the bundle has finished is recorded
                // separately by the next step.
                webBrowserApp = await launchWebBrowserAppTask;
                perfMonitor.RecordStep("Extra-time to open web browser app");

                // The running app is created from the bundle and its entry point is launched; only
                // after that is the browser attached with Initialize.
                var runningApp = _magnetoRunningAppFactory.Create(magnetoWebAppLaunchMessage, runningWebBundle);
                await runningWebBundle.LaunchEntryPoint(runningApp);
                perfMonitor.RecordStep("Launching entry point");
                
                runningApp.Initialize(webBrowserApp);
                Log.DebugFormat("{0}: Entry point launched", magnetoWebAppLaunchMessage.AppKey);
                perfMonitor.RecordStep("Opening screen");
               
                return runningApp;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged here; the full exception travels on through
                // the rethrow below.
                Log.InfoFormat("{0}: Launch failed: {1}", magnetoWebAppLaunchMessage.AppKey, ex.Message);
                // The browser reference is assigned only after its task completes. If the bundle
                // fails first, the browser is force-closed once its still-running task completes.
                if (webBrowserApp != null)
                {
                    Log.InfoFormat("{0}: Force close web browser app", magnetoWebAppLaunchMessage.AppKey);
                    TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => webBrowserApp.ForceClose(), CancellationToken.None), Log, "Exception while force-closing web browser after exception on web app launch");
                }
                else if (launchWebBrowserAppTask != null)
                {
                    // With OnlyOnRanToCompletion, a browser launch that faults or is cancelled
                    // leaves nothing to close, so t.Result is read only when a browser exists.
                    launchWebBrowserAppTask.ContinueWith(
                        t => TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(() => t.Result.ForceClose(), CancellationToken.None), Log, "Exception while force-closing web browser after exception on web app launch"),
                        CancellationToken.None,
                        TaskContinuationOptions.OnlyOnRanToCompletion,
                        TaskScheduler.Default);
                }
                
                // Rethrowing with a bare throw keeps the original stack trace for the caller.
                throw;
            }
        }

        /// <summary>
        /// Runs on the thread pool, started from Run; the repository reports its progress straight
        /// to the caller's progress object.
        /// </summary>
        private async Task<IMagnetoBundleRunningApplication> LaunchBundle(IMagnetoWebAppLaunchMessage launchMessage, IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
        {
            var launchedBundle = await _magnetoBundleRepository.LaunchBundle(launchMessage, progress, cancellationToken);
            Log.DebugFormat("{0}: Bundle launched", launchMessage.AppKey);

            return launchedBundle;
        }

        /// <summary>
        /// Any failure is written to the details cache as failed for this instance id and then
        /// rethrown, so Run's browser task faults.
        /// </summary>
        private async Task<IWebBrowserApp> LaunchWebBrowserApp(IMagnetoWebAppLaunchMessage launchMessage, IProgress<IProgressStatus> progress, CancellationToken cancellationToken)
        {
            try
            {
                // A separate monitor keeps the timing of the browser steps apart from Run's
                // perfMonitor and logs it as its own report.
                var webPerfMonitor = new PerfMonitor();
                webPerfMonitor.StartTimer();

                var entryPointInstanceId = launchMessage.AppInstanceId;
                // Clearing any earlier entry for this instance id first means a reader of the
                // cache does not see old details from a previous launch while this one is in
                // progress.
                _magnetoWebAppDetailsCache.Remove(entryPointInstanceId);

                var webBrowserApp = await _webBrowserAppLauncher.LaunchWebBrowserApp(launchMessage, progress, webPerfMonitor, cancellationToken).ConfigureAwait(false);

                SetWebAppDetails(launchMessage, webBrowserApp);

                var appKey = launchMessage.AppKey;
                Log.DebugFormat("{0}: Web app launched", appKey);
                webPerfMonitor.LogStartupInstrumentationReport("Open web browser steps for app " + appKey);

                return webBrowserApp;
            }
            catch (Exception exception)
            {
                SetFailedWebAppDetails(launchMessage, exception);
                throw;
            }
        }

        private void SetFailedWebAppDetails(IMagnetoWebAppLaunchMessage magnetoWebAppLaunchMessage, Exception exception)
        {
            var entryPointInstanceId = magnetoWebAppLaunchMessage.AppInstanceId;
            _magnetoWebAppDetailsCache.SetFailed(entryPointInstanceId, exception);
        }

        /// <summary>
        /// Stores a descriptor built from the live browser (ids, host address, window handle) and
        /// from the launch message (title, initial size, resizability, popup and maximized flags,
        /// icon bytes, login). It then arranges for the entry to be removed when the browser
        /// closes.
        /// </summary>
        private void SetWebAppDetails(IMagnetoWebAppLaunchMessage magnetoWebAppLaunchMessage, IWebBrowserApp webBrowserApp)
        {
            var entryPointInstanceId = magnetoWebAppLaunchMessage.AppInstanceId;
            var magnetoAppLaunchDetails = magnetoWebAppLaunchMessage.MagnetoAppLaunchDetails;

            // WebView2 and the Internet Explorer engines (the IE host and its compatible mode) are
            // all counted as Microsoft Edge engines for the descriptor flag below.
            var engineType = magnetoWebAppLaunchMessage.WebAppDetails.BrowserTechnology.Engine.Type;
            
            // A missing image becomes an empty byte array and a missing session gives an empty
            // user login, so the descriptor never carries null for these; isMainWindow is always
            // the inverse of isPopup.
            _magnetoWebAppDetailsCache.Set(
                entryPointInstanceId,
                new BrowserAppDescriptorDto(
                    webBrowserApp.BrowserAppId, 
                    webBrowserApp.AppKey,
                    new BrowserDescriptorDto(
                        webBrowserApp.BrowserHostAddress,
                        webBrowserApp.BrowserId,
                        webBrowserApp.BrowserHwnd,
                        magnetoWebAppLaunchMessage.Title,
                        magnetoAppLaunchDetails.InitialWidth,
                        magnetoAppLaunchDetails.InitialHeight,
                        magnetoWebAppLaunchMessage.WebAppDetails.IsResizable,
                        magnetoAppLaunchDetails.IsInitiallyMaximized,
                        magnetoWebAppLaunchMessage.Launchable.ImageData ?? new byte[0],
                        isMainWindow: !magnetoAppLaunchDetails.IsPopup,
                        isPopup: magnetoAppLaunchDetails.IsPopup,
                        isBeforeUnloadPermitted: magnetoAppLaunchDetails.IsBeforeUnloadPermitted,
                        isOnMicrosoftEdgeBrowserEngine: engineType == BrowserEngineType.InternetExplorerCompatible
                                                        || engineType == BrowserEngineType.WebView2
                                                        || engineType == BrowserEngineType.InternetExplorer),
                    new BrowserUserLoginInfoDto(_toolbarContext.Session?.UserLogin ?? string.Empty, magnetoWebAppLaunchMessage.Launchable.LastLoginTime)));

            // remove info about app when web app closed
            Action onClosed = null;
            // onClosed is declared as null first so the lambda can refer to itself and
            // unsubscribe, which makes the cleanup run once per launch.
            onClosed = () =>
            {
                webBrowserApp.Closed -= onClosed;
                _magnetoWebAppDetailsCache.Remove(entryPointInstanceId);
            };
            webBrowserApp.Closed += onClosed;
        }
    }
}
