/*
 * Maps desktop shell entry point lifecycle events to launch states held in the launch repository.
 * A launching event gets or creates a state (layout-specific for layout opens) and returns the
 * prepare service's progress observable for it. Launched, failed and closed events find the
 * existing state and set it ready, failed or closed. Events with no matching state only log a
 * warning.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShell;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.DesktopShellApp;
using GarlaTro.Magneto.MissionControl.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    /// <summary>
    /// The service for desktop shell app launch
    /// </summary>
    internal sealed class DesktopShellLaunchService : IDesktopShellLaunchService
    {
        private static readonly ILog Log = LogManager.GetLogger<DesktopShellLaunchService>();

        private readonly IDesktopShellAppLaunchRepository _desktopShellAppLaunchRepository;

        /// <summary>
        /// Invoked for each launching event, so each preparation gets the prepare service the
        /// factory returns at that moment.
        /// </summary>
        private readonly Func<IDesktopShellLaunchPrepareService> _entryPointLaunchPrepareServiceFactory;

        public DesktopShellLaunchService(IDesktopShellAppLaunchRepository desktopShellAppLaunchRepository,
            Func<IDesktopShellLaunchPrepareService> entryPointLaunchPrepareServiceFactory)
        {
            _desktopShellAppLaunchRepository = desktopShellAppLaunchRepository;
            _entryPointLaunchPrepareServiceFactory = entryPointLaunchPrepareServiceFactory;
        }

        /// <summary>
        /// Launch call which launches an application without creation of a container app.
        /// </summary>
        /// <param name="launchMessage">The launch message containing all information needed to launch the app.</param>
        /// <returns>The launch state, containing all info about the launch progression.</returns>
        public async Task<IDesktopShellAppLaunchState> BeginLaunchEntryPoint(IDesktopShellAppLaunchMessage launchMessage)
        {
            // Storing and starting the launch state is left to the repository's `BeginLaunch`.
            return await _desktopShellAppLaunchRepository
                .BeginLaunch(launchMessage)
                .ConfigureAwait(false);
        }

        public IObservable<DesktopShellProgressDto> OnEntryPointLaunching(
            DesktopShellEntryPointLaunchingEventDto launchingEvent)
        {
            Log.InfoFormat("OnEntryPointLaunching: {0}", launchingEvent);

            // Only the `Layout` reason uses the layout-specific state; every other reason uses the
            // ordinary get-or-create.
            var applicationEntryPointLaunchState = launchingEvent.Reason == DesktopShellOpenReason.Layout
                ? _desktopShellAppLaunchRepository.GetOrCreateLayoutLaunchState(launchingEvent.EntryPoint)
                : _desktopShellAppLaunchRepository.GetOrCreateLaunchState(launchingEvent.EntryPoint);

            // `PrepareLaunch` uses `Observable.Create`, so nothing starts until the caller
            // subscribes to the returned observable.
            return _entryPointLaunchPrepareServiceFactory()
                .PrepareLaunch(applicationEntryPointLaunchState);
        }

        public void OnEntryPointLaunched(DesktopShellApplicationEntryPointInstanceDto applicationEntryPointInstance)
        {
            Log.InfoFormat("OnEntryPointLaunched: {0}", applicationEntryPointInstance);

            // A launched event with no stored state changes nothing apart from the warning below.
            if (_desktopShellAppLaunchRepository.TryGetLaunchState(applicationEntryPointInstance,
                    out var applicationEntryPointLaunchState))
            {
                applicationEntryPointLaunchState.SetReady();
                return;
            }

            Log.WarnFormat("Cannot find launch state to handle OnEntryPointLaunched event {0}",
                applicationEntryPointInstance);
        }

        public void OnEntryPointLaunchFailed(DesktopShellEntryPointLaunchFailedEventDto launchFailedEvent)
        {
            Log.InfoFormat("OnEntryPointLaunchFailed: {0}", launchFailedEvent);

            if (_desktopShellAppLaunchRepository.TryGetLaunchState(launchFailedEvent.EntryPoint,
                    out var applicationEntryPointLaunchState))
            {
                var message = $"Desktop shell app launch failed: {launchFailedEvent}";
                // The event is turned into an `InvalidOperationException` whose message includes
                // the event's text.
                applicationEntryPointLaunchState.SetFailed(new InvalidOperationException(message));
                return;
            }

            Log.WarnFormat("Cannot find launch state to handle launch failed event {0}", launchFailedEvent);
        }

        public void OnEntryPointClosed(DesktopShellEntryPointClosedEventDto closedEvent)
        {
            Log.InfoFormat("OnEntryPointClosed: {0}", closedEvent);

            if (_desktopShellAppLaunchRepository.TryGetLaunchState(closedEvent.EntryPoint,
                    out var applicationEntryPointLaunchState))
            {
                // Only `Failure` marks the state failed; any other close reason is treated as a
                // normal close.
                if (closedEvent.Reason == DesktopShellCloseReason.Failure)
                {
                    var message = $"Desktop shell entry point closed because of failure: {closedEvent}";
                    applicationEntryPointLaunchState.SetFailed(new InvalidOperationException(message));
                }
                else
                {
                    applicationEntryPointLaunchState.SetClosed();
                }

                return;
            }

            // An unknown entry point leaves every state unchanged.
            Log.WarnFormat("Cannot find launch state to handle close event {0}", closedEvent);
        }
    }
}
