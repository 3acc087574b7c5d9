/*
 * Launches one desktop shell entry point and waits for its application to shut down. ExecuteAsync
 * gets an ambassador for the entry point's application and builds the entry point instance
 * identity from the ambassador's application instance id and the request's launch id. It then
 * hands control to a private workflow, which registers itself as an entry point source and tells
 * the observer the launch has begun. The workflow then asks the ambassador to open the view and
 * reports success or failure to the observer before dropping its registration. All workflow
 * continuations run on the injected scheduler.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.UI;

namespace GarlaTro.Magneto.MissionControl.MissionControlControllerStrategies.LaunchStrategies
{
    internal sealed class LaunchEntryPointStrategy : ILaunchEntryPointStrategy
    {
        private static readonly ILog Logger = LogManager.GetLogger<LaunchEntryPointStrategy>();
        private readonly IAmbassadorRepository _ambassadorRepository;
        private readonly IEntryPointSourceSubject _componentRepository;
        private readonly IEntryPointObserver _entryPointObserver;
        /// <summary>
        /// The scheduler for every continuation in the workflow; the workflow copies it, and the
        /// two other collaborators, from this owner.
        /// </summary>
        private readonly TaskScheduler _scheduler;

        public LaunchEntryPointStrategy(
            IAmbassadorRepository ambassadorRepository,
            IEntryPointSourceSubject componentRepository,
            IEntryPointObserver entryPointObserver,
            TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull(ambassadorRepository, nameof(ambassadorRepository));
            Guard.ArgumentIsNotNull(componentRepository, nameof(componentRepository));
            Guard.ArgumentIsNotNull(scheduler, nameof(scheduler));
            Guard.ArgumentIsNotNull(entryPointObserver, nameof(entryPointObserver));

            _ambassadorRepository = ambassadorRepository;
            _componentRepository = componentRepository;
            _entryPointObserver = entryPointObserver;
            _scheduler = scheduler;
        }

        /// <summary>
        /// The continuation chain started by Execute is not awaited, so failures in the begin
        /// notification or in opening the view go to the observer. They do not fault this task,
        /// which completes only when the ambassador's ShutdownWaitingTask does.
        /// </summary>
        public async Task<DesktopShellApplicationEntryPointInstanceDto> ExecuteAsync(DesktopShellEntryPointLaunchRequestDto launchRequest)
        {
            Guard.ArgumentIsNotNull(launchRequest, nameof(launchRequest));

            var entryPoint = launchRequest.EntryPoint;
            // The returned ambassador supplies the application instance id used in both identities
            // below, and the shutdown task awaited at the end.
            var ambassador = _ambassadorRepository.GetOrCreateAmbassador(entryPoint.ApplicationId);

            var applicationInstance = new DesktopShellApplicationInstanceDto(
                entryPoint.ApplicationId,
                ambassador.ApplicationInstanceId);

            // The entry point instance id is the request's LaunchId; the workflow later turns it
            // into the correlation id that matches returning components to this launch.
            var entryPointInstance = new DesktopShellApplicationEntryPointInstanceDto(
                new DesktopShellApplicationInstanceDto(entryPoint.ApplicationId,
                    ambassador.ApplicationInstanceId),
                new DesktopShellEntryPointInstanceDto(entryPoint.EntryPointId, launchRequest.LaunchId));

            Logger.InfoFormat("Mission control is launching entry point {0} in application bundle {1}.",
                entryPointInstance,
                applicationInstance);

            var workflow = new OpenEntryPointWorkflow(this, ambassador, entryPointInstance, launchRequest);
            workflow.Execute();

            // Execute has already returned after scheduling its continuations, so they run on the
            // scheduler while this await spans the application's lifetime.
            await ambassador.ShutdownWaitingTask;
            return entryPointInstance;
        }

        /// <summary>
        /// One object per launch: it drives the open sequence and is also the entry point source
        /// registered with the component repository, so components reported back can be matched to
        /// this entry point.
        /// </summary>
        private sealed class OpenEntryPointWorkflow : IUiComponentEntryPointSource
        {
            private static readonly ILog Logger = LogManager.GetLogger<OpenEntryPointWorkflow>();
            private readonly IEntryPointSourceSubject _componentRepository;
            private readonly IEntryPointObserver _entryPointObserver;
            private readonly IAmbassadorControllerProxy _ambassador;
            private readonly DesktopShellApplicationEntryPointInstanceDto _entryPoint;
            private readonly DesktopShellEntryPointLaunchRequestDto _launchRequest;
            /// <summary>
            /// Built from the launch id (EntryPointInstanceId), not from the entry point id; it is
            /// sent with the open-view request and compared in TryGetEntryPoint.
            /// </summary>
            private readonly UiKey _correlationId;
            private readonly TaskScheduler _scheduler;

            public OpenEntryPointWorkflow(
                LaunchEntryPointStrategy owner,
                IAmbassadorControllerProxy ambassador,
                DesktopShellApplicationEntryPointInstanceDto entryPoint,
                DesktopShellEntryPointLaunchRequestDto launchRequest)
            {
                _ambassador = ambassador;
                _entryPoint = entryPoint;
                _launchRequest = launchRequest;
                _scheduler = owner._scheduler;
                _componentRepository = owner._componentRepository;
                _entryPointObserver = owner._entryPointObserver;
                _correlationId = UiKey.Create(entryPoint.EntryPoint.EntryPointInstanceId);
            }

            public bool TryGetEntryPoint(
                string applicationInstanceId,
                IAmbassadorComponentDescriptor descriptor,
                out DesktopShellApplicationEntryPointInstanceDto entryPoint)
            {
                Guard.ArgumentIsNotNull(applicationInstanceId, nameof(applicationInstanceId));
                Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));

                // Both conditions must hold. For example, a descriptor with this launch's
                // correlation id but application instance "B", while the ambassador reports "A",
                // is rejected and entryPoint is null.
                if (descriptor.CorrelationId == _correlationId &&
                    _ambassador.ApplicationInstanceId == applicationInstanceId)
                {
                    entryPoint = _entryPoint;
                    return true;
                }

                Logger.DebugFormat("Entry point doesn't match to {0}, {1}", applicationInstanceId, descriptor);
                entryPoint = null;
                return false;
            }

            public void Execute()
            {
                Logger.DebugFormat("Execute {0}", _entryPoint);
                // This key selects which view to open, while _correlationId ties the result to
                // this particular launch; the two keys come from different ids.
                var entryPointId = UiKey.Create(_entryPoint.EntryPoint.EntryPointId);
                // Registered before the begin notification so that a component arriving during the
                // open request can already be matched; the final continuation disposes it on both
                // the success and the failure path.
                var entryPointSourceRegistration = _componentRepository.RegisterEntryPointSource(this);

                // Notify the launch has begun
                _entryPointObserver.OnBeginLaunchEntryPointAsync(_entryPoint,
                        _launchRequest.LaunchInPreparedArea
                            ? DesktopShellOpenReason.ReverseConnection
                            : DesktopShellOpenReason.User)
                    .ContinueWith(task =>
                    {
                        // A faulted begin notification skips the open-view call. It returns a
                        // faulted task carrying the first inner exception, so the next
                        // continuation takes its failure branch.
                        var exception = task.Exception;
                        if (exception != null)
                        {
                            var innerException = exception.InnerException;
                            Logger.ErrorFormat("Failed to begin launching entry point '{0}'. {1}",
                                entryPointId,
                                innerException.Message);

                            return ThreadingExtensions.FromException<UiKey>(innerException);
                        }
                        Logger.InfoFormat("Opening view '{0}'", entryPointId);

                        // The returned task is unwrapped on the scheduler, so the next
                        // continuation sees the open-view outcome itself rather than the outer
                        // task.
                        var openViewRequestTask =
                            _ambassador.OpenViewFromEntryPointAsync(entryPointId, _correlationId);
                        return openViewRequestTask;
                    }, _scheduler)
                    .Unwrap(_scheduler)
                    .ContinueWith(task =>
                    {
                        // Here the task is either the propagated begin failure or the open-view
                        // result. A task with no exception, including a cancelled one, is reported
                        // as a completed launch.
                        var exception = task.Exception;
                        if (exception != null)
                        {
                            var innerException = exception.InnerException;
                            Logger.ErrorFormat("Failed to open view '{0}'. {1}",
                                entryPointId, innerException.Message);
                            _entryPointObserver.OnFaultedEntryPoint(_entryPoint, innerException);
                        }
                        else
                        {
                            Logger.DebugFormat("View opened: {0}", _entryPoint);
                            _entryPointObserver.OnEndLaunchEntryPoint(_entryPoint);
                        }

                        // Reached after either observer call, so the source stays registered only
                        // for the span of this launch.
                        entryPointSourceRegistration.Dispose();
                    }, _scheduler);
            }
        }
    }
}
