/*
 * Brokers connections between running application instances and the ambassador processes that
 * report on them, and relays ambassador callbacks to the mission-control observers. An application
 * instance id maps to one AmbassadorConnector, which both ConnectAsync callers and OnConnect
 * obtain through the same GetOrAdd, so either side may arrive first. OnConnect registers an
 * Ambassador, keyed by its reference, and completes the connector, which builds the controller in
 * the background. Component, save and related-application callbacks find the Ambassador by
 * reference and forward to the observers. Separately, TryCreate turns user-started entry point
 * launches into correlated progress notifications on one shared subject.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using System.Reactive;
using System.Reactive.Subjects;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;
using BrariVan.Synapse.Client;
using BrariVan.Toolbar.Foundation;
using GarlaTro.Infrastructure.Contracts;
using GarlaTro.Magneto;
using GarlaTro.Magneto.Ambassador.Contracts;
using ProgressNofification = GarlaTro.Magneto.Ambassador.Contracts.ProgressNofification;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.UI;
using System.Reactive.Linq;

using IAmbassadorController = GarlaTro.Magneto.Ambassador.Contracts.IAmbassadorController;
using ThreadingExtensions = BrariVan.Common.Extensions.ThreadingExtensions;

namespace GarlaTro.Magneto.MissionControl.Synapse.AmbassadorIntegration
{
    internal sealed class SynapseAmbassadorFactory : IAmbassadorFactory, IAmbassadorHostObserver, IApplicationObserver, IMissionControlEntryPointInstanceProgressObserverFactory
    {
        private static readonly ILog Logger = LogManager.GetLogger<SynapseAmbassadorFactory>();
        private readonly IMissionControlAmbassadorComponentObserver _componentObserver;
        private readonly IMissionControlAmbassadorObserver _ambassadorObserver;
        private readonly IRelatedApplicationsAmbassadorObserver _relatedApplicationsAmbassadorObserver;
        private readonly TaskScheduler _scheduler;
        private readonly ITimeoutTaskFactory _timeoutTaskFactory;
        private readonly IMultiProcHostAmbassadorManager _multiProcHostAmbassadorManager;
        private readonly IFactory<IAmbassador1Proxy, IAmbassadorController> _controllerFactory;
        private readonly IMissionControlForAmbassador1Client _synapseClient;
        /// <summary>
        /// One stream carries the notifications of every user launch; subscribers tell launches
        /// apart by the correlation id in each notification. Subject is hot, so a subscriber sees
        /// only what is pushed after it subscribes.
        /// </summary>
        private readonly Subject<ProgressNofification.BaseNotification<DesktopShellApplicationEntryPointInstanceDto, DesktopShellProgressDto>> _entryPointProgressSubject = new Subject<ProgressNofification.BaseNotification<DesktopShellApplicationEntryPointInstanceDto, DesktopShellProgressDto>>();
        /// <summary>
        /// Keyed by application instance id; ConnectAsync and OnConnect share the connector found
        /// here. OnDisconnected and OnApplicationShutdown remove entries.
        /// </summary>
        private readonly ConcurrentDictionary<string, AmbassadorConnector> _connectors = new ConcurrentDictionary<string, AmbassadorConnector>();
        /// <summary>
        /// Keyed by the ambassador's reference; the callback methods look up targets here and do
        /// nothing when the reference is not registered.
        /// </summary>
        private readonly ConcurrentDictionary<ApplicationInstanceReference, Ambassador> _ambassadors = new ConcurrentDictionary<ApplicationInstanceReference, Ambassador>();

        public SynapseAmbassadorFactory(
            IMissionControlAmbassadorComponentObserver componentObserver,
            IMissionControlAmbassadorObserver ambassadorObserver,
            IRelatedApplicationsAmbassadorObserver relatedApplicationsAmbassadorObserver,
            ITimeoutTaskFactory timeoutTaskFactory,
            IMultiProcHostAmbassadorManager multiProcHostAmbassadorManager,
            IFactory<IAmbassador1Proxy, IAmbassadorController> controllerFactory,
            TaskScheduler scheduler,
            IMissionControlForAmbassador1Client synapseClient)
        {
            Guard.ArgumentIsNotNull(scheduler, "scheduler");
            Guard.ArgumentIsNotNull(timeoutTaskFactory, "timeoutTaskFactory");
            Guard.ArgumentIsNotNull(ambassadorObserver, "ambassadorObserver");
            Guard.ArgumentIsNotNull(relatedApplicationsAmbassadorObserver, "relatedApplicationsAmbassadorObserver");
            Guard.ArgumentIsNotNull(synapseClient, "synapseClient");

            _componentObserver = componentObserver;
            _ambassadorObserver = ambassadorObserver;
            _relatedApplicationsAmbassadorObserver = relatedApplicationsAmbassadorObserver;
            _scheduler = scheduler;
            _synapseClient = synapseClient;
            _timeoutTaskFactory = timeoutTaskFactory;
            _multiProcHostAmbassadorManager = multiProcHostAmbassadorManager;
            _controllerFactory = controllerFactory;
        }

        /// <summary>
        /// Returns the connector's wait task, so the caller's task completes once OnConnect for the
        /// same id has produced a controller. It fails or is canceled otherwise, depending on the
        /// timeout wrapper and OnDisconnected.
        /// </summary>
        public Task<IAmbassadorController> ConnectAsync(string applicationInstanceId)
        {
            Guard.ArgumentIsNotNull(applicationInstanceId, "applicationInstanceId");
            var connector = GetConnector(applicationInstanceId);
            return connector.WaitForAmbassadorConnection();
        }

        public void OnDisconnected(string applicationInstanceId)
        {
            AmbassadorConnector connector;
            // Removing first means a later ConnectAsync for the same id gets a fresh connector
            // rather than the canceled one.
            if (_connectors.TryRemove(applicationInstanceId, out connector))
            {
                // Cancels the pending controller task that WaitForAmbassadorConnection wraps, so
                // waiters are released instead of waiting for a connection that is gone.
                connector.OnDisconnected();
            }
        }

        public void OnBeginApplicationShutdown(DesktopShellApplicationInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, "descriptor");
        }

        public void OnApplicationShutdown(DesktopShellApplicationInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, "descriptor");
            AmbassadorConnector connector;
            Ambassador ambassador;
            // The ambassador entry can be found only through the connector's completed ambassador.
            // If OnConnect never ran for this id, TryGetAmbassador fails and _ambassadors is left
            // as is.
            if (_connectors.TryRemove(descriptor.ApplicationInstanceId, out connector))
            {
                if (connector.TryGetAmbassador(out ambassador))
                {
                    _ambassadors.TryRemove(ambassador.Reference, out ambassador);
                }
            }
        }

        public Task OnConnect(ApplicationInstanceReference ambassadorReference, Container<string> applicationInstanceId)
        {
            Guard.ArgumentIsNotNull(ambassadorReference, "ambassadorReference");
            Guard.ArgumentIsNotNull(applicationInstanceId, "applicationInstanceId");

            // An empty container falls back to the instance id of the multi-process host
            // ambassador, so such ambassadors are filed under that host's connector.
            if (!applicationInstanceId.HasValue)
            {
                applicationInstanceId = new Container<string>(_multiProcHostAmbassadorManager
                    .MultiProcHostAmbassadorInstanceDescriptor.ApplicationInstanceId);
            }

            // GetOrAdd fixes the instance id at first registration: a later OnConnect with the
            // same reference but another id reuses the existing Ambassador and its original id.
            var ambassador = GetAmbassador(ambassadorReference, applicationInstanceId.Value);
            GetConnector(applicationInstanceId.Value).Connect(ambassador, _synapseClient);
            // The returned task is already complete; the controller is built later inside Connect.
            return ThreadingExtensions.TrueTask;
        }

        public Task OnOpenComponent(ApplicationInstanceReference ambassadorReference, IAmbassadorComponentDescriptor viewDescriptor)
        {
            Guard.ArgumentIsNotNull(ambassadorReference, "ambassadorReference");
            Guard.ArgumentIsNotNull(viewDescriptor, "viewDescriptor");

            Ambassador ambassador;
            if (_ambassadors.TryGetValue(ambassadorReference, out ambassador))
            {
                return ambassador.OnOpenComponent(viewDescriptor);
            }

            // Callbacks for an unknown reference succeed without effect, so a late call after
            // shutdown does not fail the ambassador side.
            return ThreadingExtensions.TrueTask;
        }

        public Task<bool> OnOpenWindowComponent(ApplicationInstanceReference ambassadorReference, IAmbassadorWindowComponentDescriptor descriptor)
        {
            Guard.ArgumentIsNotNull(ambassadorReference, "ambassadorReference");
            Guard.ArgumentIsNotNull(descriptor, "descriptor");

            Ambassador ambassador;
            if (_ambassadors.TryGetValue(ambassadorReference, out ambassador))
            {
                return ambassador.OnOpenWindowComponent(descriptor);
            }

            // Unlike the other callbacks, an unknown reference yields false, so the caller learns
            // the window was not opened.
            return ThreadingExtensions.FalseTask;
        }

        public Task OnCloseComponent(ApplicationInstanceReference ambassadorReference, UiKey viewKey)
        {
            Guard.ArgumentIsNotNull(ambassadorReference, "ambassadorReference");

            Ambassador ambassador;
            if (_ambassadors.TryGetValue(ambassadorReference, out ambassador))
            {
                return ambassador.OnCloseComponent(viewKey);
            }

            return ThreadingExtensions.TrueTask;
        }

        public Task OnSaveAndClose(ApplicationInstanceReference ambassadorReference)
        {
            Guard.ArgumentIsNotNull(ambassadorReference, "ambassadorReference");

            Ambassador ambassador;
            if (_ambassadors.TryGetValue(ambassadorReference, out ambassador))
            {
                return ambassador.OnSaveAndClose();
            }

            return ThreadingExtensions.TrueTask;
        }

        public Task<DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[]> OnGetRelatedApplications(ApplicationInstanceReference ambassadorReference, IAmbassadorComponentDescriptor ambassadorComponentDescriptor)
        {
            Guard.ArgumentIsNotNull(ambassadorReference, "ambassadorReference");


            Ambassador ambassador;
            if (_ambassadors.TryGetValue(ambassadorReference, out ambassador))
            {
                return ambassador.OnGetRelatedApplications(ambassadorComponentDescriptor);
            }

            // An unknown reference yields an empty group array rather than null.
            return BrariVan.Common.Extensions.ThreadingExtensions
                .FromValue(Array.Empty<DesktopShellEntryPointRelatedApplicationGroupDescriptorDto>());
        }

        public Task OnLaunchRelatedApplication(ApplicationInstanceReference ambassadorReference, string applicationIdentifier)
        {
            Guard.ArgumentIsNotNull(ambassadorReference, "ambassadorReference");

            Ambassador ambassador;
            if (_ambassadors.TryGetValue(ambassadorReference, out ambassador))
            {
                return ambassador.OnLaunchRelatedApplication(applicationIdentifier);
            }

            return ThreadingExtensions.TrueTask;
        }

        /// <summary>
        /// Creates a progress observer only for launches with the User reason and returns false
        /// with a null observer for any other reason. For a user launch, a new correlation id is
        /// made, a started notification goes out at once, and the returned observer wraps each
        /// progress item, error and completion with that same id. For example, two parallel user
        /// launches produce two distinct ids on the shared subject.
        /// </summary>
        public bool TryCreate(
            DesktopShellEntryPointLaunchingEventDto instance,
            out IObserver<DesktopShellProgressDto> observer)
        {
            if (instance.Reason != DesktopShellOpenReason.User)
            {
                observer = null;
                return false;
            }

            var correlationId = UiKey.Create();
            // The started notification is published before the observer exists, so subscribers
            // must already be attached to see the launch begin.
            _entryPointProgressSubject.OnNext(
                new ProgressNofification.OnStartedNotification<DesktopShellApplicationEntryPointInstanceDto, DesktopShellProgressDto>(
                    instance.EntryPoint,
                    correlationId)
            );
            observer = Observer.Create<DesktopShellProgressDto>(
                pr => _entryPointProgressSubject.OnNext(
                    new ProgressNofification.OnNextNotification<DesktopShellApplicationEntryPointInstanceDto, DesktopShellProgressDto>(
                        pr,
                        correlationId)
                    ),
                ex => _entryPointProgressSubject.OnNext(
                    new ProgressNofification.OnErrorNotification<DesktopShellApplicationEntryPointInstanceDto, DesktopShellProgressDto>(
                        ex,
                        correlationId)),
                () => _entryPointProgressSubject.OnNext(
                    new ProgressNofification.OnCompletedNotification<DesktopShellApplicationEntryPointInstanceDto, DesktopShellProgressDto>(correlationId)
                )
            );

            return true;
        }

        public IObservable<ProgressNofification.BaseNotification<DesktopShellApplicationEntryPointInstanceDto, DesktopShellProgressDto>> GetEntryPointLayoutLoadProgressNotifications()
        {
            return _entryPointProgressSubject;
        }

        /// <summary>
        /// The factory delegate runs only when the reference is new. Concurrent callers can have it
        /// run more than once, but all callers receive the single stored instance.
        /// </summary>
        private Ambassador GetAmbassador(ApplicationInstanceReference ambassadorReference, string applicationInstanceId)
        {
            return _ambassadors.GetOrAdd(ambassadorReference, key => new Ambassador(
                key,
                _componentObserver,
                _ambassadorObserver,
                _relatedApplicationsAmbassadorObserver,
                _scheduler,
                applicationInstanceId));
        }

        private AmbassadorConnector GetConnector(string applicationInstanceId)
        {
            // The connector holds a back reference to this factory to reach the timeout factory,
            // scheduler and controller factory.
            return _connectors.GetOrAdd(applicationInstanceId, key => new AmbassadorConnector(this, key));
        }

        /// <summary>
        /// Binds one ambassador reference to the application instance id it serves, and forwards
        /// each callback to the matching observer with that id. Four callbacks attach a
        /// continuation on the factory scheduler that logs failures; OnOpenWindowComponent and
        /// OnGetRelatedApplications return the observer task unchanged.
        /// </summary>
        private sealed class Ambassador
        {
            private readonly ApplicationInstanceReference _reference;
            private readonly IMissionControlAmbassadorComponentObserver _componentObserver;
            private readonly IMissionControlAmbassadorObserver _ambassadorObserver;
            private readonly IRelatedApplicationsAmbassadorObserver _relatedApplicationsAmbassadorObserver;
            private readonly TaskScheduler _scheduler;
            private readonly string _applicationInstanceId;

            public Ambassador(
                ApplicationInstanceReference reference,
                IMissionControlAmbassadorComponentObserver componentObserver,
                IMissionControlAmbassadorObserver ambassadorObserver,
                IRelatedApplicationsAmbassadorObserver relatedApplicationsAmbassadorObserver,
                TaskScheduler scheduler,
                string applicationInstanceId)
            {
                _reference = reference;
                _componentObserver = componentObserver;
                _ambassadorObserver = ambassadorObserver;
                _relatedApplicationsAmbassadorObserver = relatedApplicationsAmbassadorObserver;
                _scheduler = scheduler;
                _applicationInstanceId = applicationInstanceId;
            }

            public ApplicationInstanceReference Reference
            {
                get { return _reference; }
            }

            public Task OnOpenComponent(IAmbassadorComponentDescriptor descriptor)
            {
                return _componentObserver.OnOpenComponentAsync(_applicationInstanceId, descriptor)
                    .ContinueSynchronouslyWith(t =>
                    {
                        // Exception is set only for a faulted task; a canceled task is not logged.
                        if (t.Exception != null)
                        {
                            Logger.Error($"OnOpenComponent [{descriptor}] for ambassador {_applicationInstanceId}", t.Exception);
                        }
                    }, _scheduler);
            }

            public Task<bool> OnOpenWindowComponent(IAmbassadorWindowComponentDescriptor descriptor)
            {
                return _componentObserver.OnOpenWindowComponentAsync(_applicationInstanceId, descriptor);
            }

            public Task OnCloseComponent(UiKey componentKey)
            {
                return _componentObserver.OnCloseComponentAsync(_applicationInstanceId, componentKey)
                    .ContinueSynchronouslyWith(t =>
                    {
                        if (t.Exception != null)
                        {
                            Logger.Error($"OnCloseComponent [{componentKey}] for ambassador {_applicationInstanceId}", t.Exception);
                        }
                    }, _scheduler);
            }

            public Task OnSaveAndClose()
            {
                return _ambassadorObserver.OnSaveAndClose(_applicationInstanceId)
                    .ContinueSynchronouslyWith(t =>
                    {
                        if (t.Exception != null)
                        {
                            Logger.Error($"OnSaveAndClose for ambassador {_applicationInstanceId} ", t.Exception);
                        }
                    }, _scheduler);
            }

            public Task<DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[]> OnGetRelatedApplications(IAmbassadorComponentDescriptor ambassadorComponentDescriptor)
            {
                return _relatedApplicationsAmbassadorObserver.OnGetRelatedApplications(_applicationInstanceId, ambassadorComponentDescriptor);
            }

            public Task OnLaunchRelatedApplication(string applicationIdentifier)
            {
                return _relatedApplicationsAmbassadorObserver.OnLaunchRelatedApplication(_applicationInstanceId, applicationIdentifier)
                    .ContinueSynchronouslyWith(t =>
                    {
                        if (t.Exception != null)
                        {
                            Logger.Error($"OnLaunchRelatedApplication [{applicationIdentifier}] for ambassador {_applicationInstanceId}", t.Exception);
                        }
                    }, _scheduler);
            }
        }

        /// <summary>
        /// Rendezvous for one application instance id. It holds two completion sources: one
        /// completes with the Ambassador when OnConnect arrives, and the other with the controller
        /// built from it, which ConnectAsync callers wait on.
        /// </summary>
        private class AmbassadorConnector
        {
            private readonly SynapseAmbassadorFactory _owner;
            private readonly string _appInstanceId;
            private readonly TaskCompletionSource<Ambassador> _ambassadorSource;
            private readonly TaskCompletionSource<IAmbassadorController> _ambassadorProxySource;

            public AmbassadorConnector(SynapseAmbassadorFactory owner, string appInstanceId)
            {
                _owner = owner;
                _appInstanceId = appInstanceId;
                _ambassadorSource = new TaskCompletionSource<Ambassador>();
                _ambassadorProxySource = new TaskCompletionSource<IAmbassadorController>();
            }

            public bool TryGetAmbassador(out Ambassador ambassador)
            {
                // Checks the status instead of awaiting, so shutdown never blocks; reading Result
                // is safe only because the task has already run to completion.
                if (_ambassadorSource.Task.Status == TaskStatus.RanToCompletion)
                {
                    ambassador = _ambassadorSource.Task.Result;
                    return true;
                }

                ambassador = null;
                return false;
            }

            public Task<IAmbassadorController> WaitForAmbassadorConnection()
            {
                // The controller task is wrapped by the timeout factory before callers see it, so
                // a missing connection surfaces as a failure rather than an endless wait.
                return _owner._timeoutTaskFactory.Create(_ambassadorProxySource.Task)
                    .ContinueSynchronouslyWith(t =>
                    {
                        // Only a faulted task is logged as a missed connection; a task canceled
                        // through OnDisconnected has no Exception and passes silently.
                        if (t.Exception != null)
                        {
                            Logger.ErrorFormat("Application id {0} didn't connect to mission control endpoint in due time", _appInstanceId);
                        }

                        // Reading Result on a faulted or canceled task throws, so the failure
                        // carries on into the task handed back by ConnectAsync.
                        return t.Result;
                    }, _owner._scheduler);
            }

            public void Connect(Ambassador ambassador, IMissionControlForAmbassador1Client synapseClient)
            {
                // TrySetResult keeps the first ambassador if Connect runs twice for the same
                // connector; a later call does not throw.
                _ambassadorSource.TrySetResult(ambassador);
                // The proxy for the ambassador's instance and the controller wrapping it are built
                // on the factory scheduler, so Connect returns at once. The outcome is copied into
                // the controller completion source that WaitForAmbassadorConnection waits on, and
                // any failure is logged with the instance id.
                Task.Factory.StartNew(() => _owner._controllerFactory.Create(synapseClient.CreateAmbassador1Proxy(ambassador.Reference.Instance)), CancellationToken.None, TaskCreationOptions.PreferFairness, _owner._scheduler)
                    .ContinueSynchronouslyWith(t => t.TryCopyToTaskCompletionSource(_ambassadorProxySource), _owner._scheduler)
                    .IgnoreAwait(Logger, "Failed to connect to ambassador " + _appInstanceId);
            }

            /// <summary>
            /// Called after the connector has been removed from the factory; a controller that has
            /// already been produced stays completed, because only a pending source can be
            /// canceled.
            /// </summary>
            public void OnDisconnected()
            {
                _ambassadorProxySource.TrySetCanceled();
            }
        }
    }
}
