/*
 * Decides when to shut down an application's ambassador by counting, for each application
 * instance, the components and entry point launches that are open. Component and launch events
 * arrive through three observer interfaces. They are routed to a nested per-instance observer,
 * held in a concurrent dictionary keyed by ApplicationInstanceId. When a close brings an
 * instance's count to zero, a background task reads the application's shutdown timeout, waits on a
 * timer task and then asks the ambassador to shut down. Every open, close and removal bumps a
 * state number under the observer's lock. The delayed shutdown runs only if that number is
 * unchanged, so any later event cancels it.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Toolbar.Foundation;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.UI;
using GarlaTro.Magneto.MissionControl.UI.Components;

namespace GarlaTro.Magneto.MissionControl.AmbassadorIntegration
{
    internal sealed class AmbassadorShutdownController : IUiComponentRepositoryObserver,
                                                         IEntryPointObserver, 
                                                         IApplicationObserver
    {
        private static readonly ILog Logger = LogManager.GetLogger<AmbassadorShutdownController>();

        /// <summary>
        /// One observer per application instance id; open or close events create entries on demand,
        /// and the two shutdown callbacks drop them.
        /// </summary>
        private readonly ConcurrentDictionary<string, AmbassadorShutdownControllerObserver> _observers;

        private readonly IAmbassadorRepository _ambassadorRepository;
        private readonly IMetadataRepository _metadataRepository;
        private readonly IFactory<TimeSpan, Task> _timerTaskFactory;
        private readonly TaskFactory _taskFactory;

        public AmbassadorShutdownController(IAmbassadorRepository ambassadorRepository,
                                            IMetadataRepository metadataRepository,
                                            IFactory<TimeSpan, Task> timerTaskFactory,
                                            TaskFactory taskFactory)
        {
            Guard.ArgumentIsNotNull(taskFactory, nameof(taskFactory));
            Guard.ArgumentIsNotNull(ambassadorRepository, nameof(ambassadorRepository));
            Guard.ArgumentIsNotNull(metadataRepository, nameof(metadataRepository));
            Guard.ArgumentIsNotNull(timerTaskFactory, nameof(timerTaskFactory));

            _ambassadorRepository = ambassadorRepository;
            _metadataRepository = metadataRepository;
            _timerTaskFactory = timerTaskFactory;
            _taskFactory = taskFactory;
            _observers = new ConcurrentDictionary<string, AmbassadorShutdownControllerObserver>();
        }

        public Task<bool> OnOpenWindow(IComponent component, IAmbassadorWindowComponentDescriptor descriptor)
        {
            Logger.DebugFormat("OnOpenWindow {0}", component.ComponentKey);
            // Only logs; no counter changes, and the fixed FalseTask is returned.
            return ThreadingExtensions.FalseTask;
        }

        public Task OnOpenComponent(IComponent component, DesktopShellOpenReason reason)
        {
            Guard.ArgumentIsNotNull(component, nameof(component));
            Logger.DebugFormat("OnOpenComponent({0}, {1})", component.ComponentKey, reason);

            return GetOrCreateObserver(component.Application).OnOpenComponent();
        }

        public Task OnCloseComponent(IComponent component, DesktopShellCloseReason reason)
        {
            Guard.ArgumentIsNotNull(component, nameof(component));
            Logger.DebugFormat("OnCloseComponent({0}, {1})", component.ComponentKey, reason);

            return GetOrCreateObserver(component.Application).OnCloseComponent();
        }

        public Task OnBeginLaunchEntryPointAsync(DesktopShellApplicationEntryPointInstanceDto descriptor, DesktopShellOpenReason reason)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
            Logger.DebugFormat("OnBeginLaunchEntryPointAsync({0}, {1})", descriptor, reason);

            // A launch counts as an open component, so the instance cannot reach zero and start
            // its shutdown timer while the launch is in progress; OnEndLaunchEntryPoint or
            // OnFaultedEntryPoint releases it.
            return GetOrCreateObserver(descriptor.Application).OnOpenComponent();
        }

        public void OnEndLaunchEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
            Logger.DebugFormat("OnEndLaunchEntryPoint({0})", descriptor);

            // Balances the increment from OnBeginLaunchEntryPointAsync; the returned task, which
            // may be the started shutdown timer work, is not awaited.
            GetOrCreateObserver(descriptor.Application).OnCloseComponent();
        }

        public void OnFaultedEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor, Exception error)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
            Logger.ErrorFormat("OnFaultedEntryPoint({0})", error, descriptor);

            GetOrCreateObserver(descriptor.Application).OnCloseComponent();
        }

        public void OnBeginApplicationShutdown(DesktopShellApplicationInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
            Logger.DebugFormat("OnBeginApplicationShutdown({0})", descriptor);

            // Removing the observer bumps its state number, so a shutdown timer already running
            // for this instance finds a changed value and does nothing.
            RemoveObserver(descriptor);
        }

        public void OnApplicationShutdown(DesktopShellApplicationInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, nameof(descriptor));
            Logger.DebugFormat("OnApplicationShutdown({0})", descriptor);

            RemoveObserver(descriptor);
        }

        private AmbassadorShutdownControllerObserver GetOrCreateObserver(DesktopShellApplicationInstanceDto descriptor)
        {
            // Keyed by instance id, so all components of one instance share a counter; after
            // RemoveObserver, a later event starts a fresh observer at count zero.
            return _observers.GetOrAdd(descriptor.ApplicationInstanceId, key => new AmbassadorShutdownControllerObserver(this, descriptor));
        }

        private void RemoveObserver(DesktopShellApplicationInstanceDto descriptor)
        {
            AmbassadorShutdownControllerObserver ambassadorShutdownControllerObserver;
            // Only the caller that actually removes the entry calls OnRemove, so a second shutdown
            // callback for the same instance does nothing.
            if (_observers.TryRemove(descriptor.ApplicationInstanceId, out ambassadorShutdownControllerObserver))
            {
                ambassadorShutdownControllerObserver.OnRemove();
            }
        }
        
        private sealed class AmbassadorShutdownControllerObserver
        {
            private readonly AmbassadorShutdownController _owner;
            private readonly DesktopShellApplicationInstanceDto _descriptor;
            private readonly object _sync = new object();
            /// <summary>
            /// Number of components and launches currently open for this instance.
            /// </summary>
            private int _componentCounter;
            /// <summary>
            /// Incremented on every open, close and removal; a pending shutdown captures the value
            /// at the moment the count hit zero and compares it later.
            /// </summary>
            private int _stateId;

            public AmbassadorShutdownControllerObserver(AmbassadorShutdownController owner, 
                                                        DesktopShellApplicationInstanceDto descriptor)
            {
                _owner = owner;
                _descriptor = descriptor;
            }

            public Task OnOpenComponent()
            {
                lock (_sync)
                {
                    _componentCounter++;
                    _stateId++;
                }
                return ThreadingExtensions.TrueTask;
            }

            public Task OnCloseComponent()
            {
                bool zeroHit;
                int stateId;
                lock (_sync)
                {
                    // Only the exact step to zero starts a timer. Example: two opens leave count 2
                    // and state 2; one close gives count 1 and state 3 with no timer; the next
                    // close gives count 0 and state 4, and a timer carrying 4 is started.
                    zeroHit = --_componentCounter == 0;
                    stateId = ++_stateId;
                }

                if (zeroHit)
                {
                    // The returned task finishes once the timer has been created, not when the
                    // application is shut down.
                    return _owner._taskFactory.StartNew((() => StartShutdownApplicationTimer(stateId)));
                }

                return ThreadingExtensions.TrueTask;
            }

            public void OnRemove()
            {
                lock (_sync)
                {
                    // Invalidates any timer started earlier without touching the count.
                    _stateId++;
                }
            }

             private void StartShutdownApplicationTimer(int stateId)
            {
                var timeout = _owner._metadataRepository.GetApplicationShutdownTimeout(_descriptor.ApplicationId);
                var task = _owner._timerTaskFactory.Create(timeout);
                // The continuation runs however the timer task ends, including faulted or
                // cancelled, since no continuation options are given.
                task.ContinueWith(_ => ShutdownApplication(stateId));
            }

            private void ShutdownApplication(int stateId)
            {
                IAmbassadorControllerProxy ambassador;
                var applicationInstanceId = _descriptor.ApplicationInstanceId;

                if (!_owner._ambassadorRepository.TryGetAmbassador(applicationInstanceId, out ambassador))
                {
                    Logger.WarnFormat("There is no {0} ambassador in repository.", applicationInstanceId);
                    return;
                }

                // Multi-process host ambassadors are never shut down by this timer.
                if (ambassador.IsMultiProcHostAmbassador)
                {
                    return;    
                }

                Logger.InfoFormat("ShutdownApplication(stateId={0}) - {1}", stateId, _descriptor);

                lock (_sync)
                {
                    // Any open, close or removal since the count reached zero has changed the
                    // state; continuing the example, an open before the timeout makes it 5, so 5
                    // != 4 and the shutdown is skipped.
                    if (_stateId != stateId)
                    {
                        return;
                    }
                }

                // The shutdown task is not awaited; TaskHelper.IgnoreAwait receives the logger and
                // an error message format with the state and descriptor.
                TaskHelper.IgnoreAwait(ambassador.ShutdownApplicationAsync(), Logger, "Error shutting down ambassador(stateId={0}) - {1}", stateId, _descriptor);
            }
        }
    }
}
