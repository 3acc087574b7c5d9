/*
 * Turns a desktop shell launch state into an observable stream of progress. Each subscription
 * marks the state started and forwards the state's progress stream to the observer. It then
 * attaches a progress reporter to the launch message and starts the launch on the thread pool
 * without waiting for it. The subscription completes when the state's `PrepareCompletion`
 * finishes. Exceptions are logged, recorded on the state with `SetFailed` and rethrown, so the
 * observer sees `OnError`.
 */
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using BrariVan.Toolbar.Foundation;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    /// <summary>
    /// Implementation of <see cref="IDesktopShellLaunchPrepareService"/>
    /// </summary>
    internal sealed class DesktopShellLaunchPrepareService : IDesktopShellLaunchPrepareService
    {
        private static readonly ILog Log = LogManager.GetLogger<DesktopShellLaunchPrepareService>();

        private readonly IDesktopShellProgressFactory _desktopShellProgressFactory;

        private readonly IAppLauncher _appLauncher;

        public DesktopShellLaunchPrepareService(IDesktopShellProgressFactory desktopShellProgressFactory,
            IAppLauncher appLauncher)
        {
            _desktopShellProgressFactory = desktopShellProgressFactory;
            _appLauncher = appLauncher;
        }

        public IObservable<DesktopShellProgressDto>
            PrepareLaunch(IDesktopShellAppLaunchState launchState)
        {
            // The async body runs once per subscription, so subscribing twice starts two launches
            // for the same state.
            return Observable.Create<DesktopShellProgressDto>(async (observer, cancellationToken) =>
            {
                try
                {
                    // Called before the progress subscription is made and before any launch work
                    // starts.
                    launchState.SetStarted();

                    // Disposing the subscription when preparation ends or throws stops forwarding
                    // the state's progress to this observer.
                    using (launchState.ProgressObservable.Subscribe(observer))
                    {
                        // The reporter is built over the state's `ProgressObserver`, so launcher
                        // progress appears on the same stream the observer receives.
                        var progress = _desktopShellProgressFactory.Create(launchState.ProgressObserver);

                        Log.InfoFormat("Preparing entry point instance launch: {0}",
                            launchState.ApplicationEntryPointInstance);

                        var launchMessage = launchState.LaunchMessage;
                        launchMessage.AdditionalLaunchProgress = progress;

                        // Асинхронный старт без ожидания
                        TaskHelper.IgnoreAwait(TaskHelper.ScheduleOnThreadPool(async () =>
                        {
                            try
                            {
                                // `CancellationToken.None` keeps the launch running even if the
                                // subscriber disposes. A result that is not an
                                // `IDesktopShellRunningApplication` throws on the cast and lands
                                // in the catch below.
                                var runningApplication =
                                    (IDesktopShellRunningApplication)await _appLauncher.LaunchAsync(
                                            launchMessage,
                                            CancellationToken.None)
                                        .ConfigureAwait(false);

                                launchState.SetLaunched(runningApplication);

                                Log.DebugFormat("{0}: Launch state changed to Launched ",
                                    launchMessage.AppKey);
                            }
                            catch (Exception ex)
                            {
                                // Launch failures are recorded on the state rather than thrown
                                // here, because the launch task is never awaited.
                                launchState.SetFailed(ex);
                            }
                        }, CancellationToken.None));

                        // Waits on the state, not on the launch task, so completion depends on how
                        // the state settles its `PrepareCompletion`.
                        await launchState.PrepareCompletion.ConfigureAwait(false);

                        Log.InfoFormat("Entry point instance launch prepared: {0}",
                            launchState.ApplicationEntryPointInstance);
                    }
                }
                catch (Exception exception)
                {
                    // Cancellation is logged at info level and other exceptions as errors. Both
                    // still mark the state failed and are rethrown.
                    switch (exception)
                    {
                        case AppLaunchCancelledException _:
                            Log.InfoFormat("Entry point launch canceled: {0}",
                                launchState.ApplicationEntryPointInstance);
                            break;
                        default:
                            Log.Error($"Exception on entry point launching '{launchState.ApplicationEntryPointInstance}':\n    {exception.Message}");
                            break;
                    }

                    launchState.SetFailed(exception);
                    throw;
                }
            });
        }
    }
}
