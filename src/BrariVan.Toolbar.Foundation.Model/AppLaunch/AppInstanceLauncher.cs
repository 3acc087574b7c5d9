/*
 * Launches one new app instance from start to finish. It reports the launch, shows a splash
 * screen, runs the provider's launch steps in order, then hands over to an application runner and
 * returns the running app. Two cancellation sources are linked into one token: the caller's token
 * and a private source that fires when the splash window is closed. The outcome is reported to the
 * launch event listener as launched, cancelled or failed, and a close handler later logs the run
 * time. The last splash window shown is kept under a lock so the public overload can raise it
 * again from any thread.
 */
using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Instrumentation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.LaunchEvents;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Workspaces.LaunchStrategy;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
    [ManualRegistration]
    internal sealed class AppInstanceLauncher : IAppInstanceLauncher
    {
        private static readonly ILog Log = LogManager.GetLogger<AppInstanceLauncher>();
        private readonly ISplashScreenProgressTrackerFactory _splashScreenProgressTrackerFactory;
        private readonly ILaunchStepProviderFactory _launchStepProviderFactory;
        private readonly IApplicationRunnerFactory _applicationRunnerFactory;
        private readonly IAppLaunchEventListener _appLaunchEventListener;
        private readonly IOrderedAppLaunchManager _orderedAppLaunchManager;
        /// <summary>
        /// Last splash window passed to the private BringSplashScreenToFront overload. It is read
        /// and written only under _lock, and nothing here clears it once set.
        /// </summary>
        private IWindowContextReference _splashScreen;
        private readonly object _lock = new object();

        public AppInstanceLauncher(
            ISplashScreenProgressTrackerFactory splashScreenProgressTrackerFactory,
            ILaunchStepProviderFactory launchStepProviderFactory,
            IApplicationRunnerFactory applicationRunnerFactory,
            IAppLaunchEventListener appLaunchEventListener,
            IOrderedAppLaunchManager orderedAppLaunchManager,
            IProcessRamWatcher processRamWatcher)
        {
            _splashScreenProgressTrackerFactory = splashScreenProgressTrackerFactory;
            _launchStepProviderFactory = launchStepProviderFactory;
            _applicationRunnerFactory = applicationRunnerFactory;
            _appLaunchEventListener = appLaunchEventListener;
            _orderedAppLaunchManager = orderedAppLaunchManager;
        }

        /// <summary>
        /// Throws AppLaunchCancelledException when a step reports failure, when the splash window
        /// is closed, or when the caller's token is cancelled. Any other exception is reported as a
        /// failure and rethrown as it is. The startup report is logged in the finally block
        /// whatever the outcome.
        /// </summary>
        public async Task<IRunningApplication> LaunchAsync(ILaunchMessage launchMessage, IAppLaunchingState appLaunchingState, CancellationToken launchCancellationToken)
        {
            string appName = launchMessage.Name;
            Log.InfoFormat("Launching new instance of app {0}", appName);
            _appLaunchEventListener.ReportLaunching(launchMessage);
            IPerformanceMonitor perfMonitor = launchMessage.PerformanceMonitor;
            perfMonitor.StartTimer();
            // Cancelled only by the splash window's Closed handler. Linking it with the caller's
            // token gives the steps and the runner one token that trips on either.
            CancellationTokenSource splashScreenCancellation = new CancellationTokenSource();
            using (CancellationTokenSource linkedCancellation = CancellationTokenSource.CreateLinkedTokenSource(splashScreenCancellation.Token, launchCancellationToken))
            {
                CancellationToken cancellationToken = linkedCancellation.Token;
                try
                {
                    // Awaited without ConfigureAwait(false), unlike the steps below, so the splash
                    // setup that follows resumes on the caller's context.
                    ISplashScreenProgressTracker splashScreenProgress =
                        await _splashScreenProgressTrackerFactory.StartProgressReporting(launchMessage);
                    using (splashScreenProgress)
                    {
                        // Disposed before splashScreenProgress because the usings are nested, so
                        // the Closed handler is detached before the tracker goes away. Closing the
                        // splash after this point no longer cancels anything.
                        using (SubscribeOnSplashScreenCancellation(splashScreenProgress, splashScreenCancellation))
                        {
                            if (ShouldBringToFront(launchMessage))
                            {
                                BringSplashScreenToFront(splashScreenProgress.WindowContext);
                            }
                            perfMonitor.RecordStep("Splash screen shown");
                            ILaunchStepProvider launchStepProvider =
                                _launchStepProviderFactory.Create(launchMessage);
                            foreach (ILaunchStep launchStep in launchStepProvider.LaunchSteps())
                            {
                                // Checked before every step, so a cancel that lands between steps
                                // stops the loop before the next step starts.
                                cancellationToken.ThrowIfCancellationRequested();
                                StepResult stepResult = await launchStep
                                    .Perform(launchMessage, appLaunchingState, splashScreenProgress, cancellationToken)
                                    .ConfigureAwait(false);
                                // A step that returns failure instead of throwing ends the launch.
                                // Its FailureReason becomes the exception message, which the first
                                // catch below reports as a cancel.
                                if (!stepResult.Success)
                                {
                                    throw new AppLaunchCancelledException(stepResult.FailureReason);
                                }
                                // Recorded only after a step succeeds, so a failing step leaves no
                                // timing entry of its own.
                                perfMonitor.RecordStep("Performing '" + launchStep.GetType().Name + "'");
                            }
                            // Catches a cancel that arrived during the last step, or before the
                            // runner starts when the step list is empty.
                            cancellationToken.ThrowIfCancellationRequested();
                            IRunningApplication application = await _applicationRunnerFactory.Create(launchMessage)
                                .Run(launchMessage, splashScreenProgress, cancellationToken, perfMonitor)
                                .ConfigureAwait(false);
                            // Taken after Run completes, so the run time logged at close excludes
                            // the time spent launching.
                            DateTime startedTime = DateTime.Now;
                            _appLaunchEventListener.ReportLaunched(launchMessage, application);
                            // Hooks the close handler that later logs the run time measured from
                            // startedTime and reports the close to the listener.
                            LogWhenAppIsClosed(launchMessage, application, startedTime);
                            Log.InfoFormat("Launched new instance of app {0}", appName);
                            if (ShouldBringToFront(launchMessage))
                            {
                                Log.InfoFormat("Bring to front new instance of app {0}", appName);
                                application.BringToFront();
                            }
                            return application;
                        }
                    }
                }
                catch (AppLaunchCancelledException aex)
                {
                    // Also catches the same exception when it is thrown directly by a step or by
                    // the runner. It is rethrown unchanged, so the caller sees the original
                    // reason.
                    _appLaunchEventListener.ReportLaunchCancelled(launchMessage, aex.Message);
                    throw;
                }
                catch (Exception ex)
                {
                    // An OperationCanceledException counts as a cancel only when the linked token
                    // is actually cancelled, by the caller or by a splash close. One raised for
                    // any other reason falls through and is reported as a failure.
                    if (ex is OperationCanceledException && cancellationToken.IsCancellationRequested)
                    {
                        _appLaunchEventListener.ReportLaunchCancelled(launchMessage, "App Launch Cancelled");
                        throw new AppLaunchCancelledException("App Launch Cancelled");
                    }
                    _appLaunchEventListener.ReportLaunchFailed(launchMessage, ex);
                    throw;
                }
                finally
                {
                    // Runs on success, cancel and failure alike.
                    perfMonitor.LogStartupInstrumentationReport(appName);
                }
            }
        }

        /// <summary>
        /// Returns a handle that detaches the Closed handler. When the tracker has no window it
        /// returns Disposable.Empty, and the launch then cannot be cancelled by closing a splash.
        /// </summary>
        private static IDisposable SubscribeOnSplashScreenCancellation(ISplashScreenProgressTracker splashScreenProgress, CancellationTokenSource splashScreenCancellation)
        {
            Action onClosedProgress;
            IDisposable subscription = Disposable.Empty;
            if (splashScreenProgress.WindowContext != null)
            {
                // Assigned null first so the lambda can refer to its own variable and unhook
                // itself after the first Closed event.
                onClosedProgress = null;
                onClosedProgress = delegate
                {
                    splashScreenProgress.WindowContext.Closed -= onClosedProgress;
                    // Cancelling the shared source trips the linked token inside LaunchAsync,
                    // which then surfaces as AppLaunchCancelledException.
                    splashScreenCancellation.Cancel();
                };
                splashScreenProgress.WindowContext.Closed += onClosedProgress;
                // Covers the case where the window was never closed during the launch, so the
                // handler does not stay attached after LaunchAsync leaves its using block.
                subscription = Disposable.Create(delegate ()
                {
                    splashScreenProgress.WindowContext.Closed -= onClosedProgress;
                });
            }
            return subscription;
        }

        /// <summary>
        /// Stores the window under the lock, then raises it through the public overload so both
        /// paths share the same code.
        /// </summary>
        private void BringSplashScreenToFront(IWindowContextReference splashScreen)
        {
            lock (_lock)
            {
                _splashScreen = splashScreen;
            }
            BringSplashScreenToFront();
        }

        /// <summary>
        /// Example: an auto-launch referrer with NeedsActivation true gives false. A non-auto
        /// referrer with NeedsActivation true gives true. NeedsActivation false gives false
        /// whatever the referrer.
        /// </summary>
        private static bool ShouldBringToFront(ILaunchMessage launchMessage)
        {
            bool isAutoLaunched = LaunchReferrerHelper.IsAutoLaunch(launchMessage.Referer);
            bool needActivation = launchMessage.NeedsActivation;
            return !isAutoLaunched && needActivation;
        }

        /// <summary>
        /// Copies the field under the lock and makes the call outside it, so the lock is never held
        /// while the window call is queued. The call runs on the main context and is not awaited,
        /// and a failure is only logged. It does nothing if no splash has been stored yet.
        /// </summary>
        public void BringSplashScreenToFront()
        {
            IWindowContextReference splashScreen;
            lock (_lock)
            {
                splashScreen = _splashScreen;
            }
            if (splashScreen != null)
            {
                TaskHelper.IgnoreAwait(TaskHelper.RunInMainContext(splashScreen.BringToFront), Log, "Failed to bring splash screen to front");
            }
        }

        /// <summary>
        /// Only forwards to the ordered launch manager and returns that manager's task.
        /// </summary>
        public Task HoldOn(string appInstanceId)
            => _orderedAppLaunchManager.StopWaitingForLaunch(appInstanceId);

        /// <summary>
        /// Fire-and-forget: the launch is handed to the ordered manager and this returns at once,
        /// so the caller gets no task to observe.
        /// </summary>
        public void ResumeLaunch(string appInstanceId, Func<Task> launchFunc)
        {
            TaskHelper.IgnoreAwait(_orderedAppLaunchManager.LaunchApp(appInstanceId, launchFunc));
        }

        /// <summary>
        /// The handler unhooks itself on the first ApplicationClosed, so each instance is logged
        /// and reported at most once. Until then it holds launchMessage and startTime.
        /// </summary>
        private void LogWhenAppIsClosed(ILaunchMessage launchMessage, IRunningApplication instance, DateTime startTime)
        {
            Action<IRunningApplication, ApplicationClosedEventArgs> onClosed = null;
            onClosed = delegate (IRunningApplication application, ApplicationClosedEventArgs args)
            {
                instance.ApplicationClosed -= onClosed;
                LogAppInstanceClosed(application, args, launchMessage.Name, startTime);
                _appLaunchEventListener.ReportClosed(launchMessage, args.ExitCode, args.Reason);
            };
            instance.ApplicationClosed += onClosed;
        }

        private static void LogAppInstanceClosed(IRunningApplication runningApplication, ApplicationClosedEventArgs eventArgs, string name, DateTime startedTime)
        {
            // The "c" format gives constant TimeSpan text. For example, 1 hour 2 minutes 3 seconds
            // prints as 01:02:03, with a day part and a fraction added when present.
            string runTime = (DateTime.Now - startedTime).ToString("c");
            // Exit code 0, or a close done by the toolbar itself, skips straight to the final info
            // line. Otherwise the three listed app keys get an info line with the run time and
            // every other app gets an error line. The final info line is written in every case.
            if (eventArgs.ExitCode != 0 && !eventArgs.ClosedByToolbar)
            {
                if (runningApplication.LaunchMessage.AppKey == "TBNG-STATISTICS" || runningApplication.LaunchMessage.AppKey == "TBNG-HELPER" || runningApplication.LaunchMessage.AppKey == "TBNG-SYSTEM-INFO")
                {
                    Log.Info($"Invisible application '{runningApplication}' exited with code {eventArgs.ExitCode}, it ran for {runTime} (hh:mm:ss). " + "Application start time was: " + startedTime.ToLogFormat());
                }
                else
                {

                    Log.ErrorFormat("Application '{0}' exited in error state. ExitCode was {1}. This could indicate that the application is not properly installed or encountered an unhandled error.", runningApplication, eventArgs.ExitCode);
                }
            }
            Log.InfoFormat("Application '{0}' exited, it ran for {1} (hh:mm:ss). Application start time was: {2})", name, runTime, startedTime.ToLogFormat());
        }
    }
}
