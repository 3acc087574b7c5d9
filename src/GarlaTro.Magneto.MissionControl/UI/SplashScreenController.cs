/*
 * Tracks splash screens from the moment an entry point starts launching or a window starts
 * restoring until the matching window appears, faults or times out. Each splash is wrapped in a
 * container and placed in two lists of one shared keyed map. One list is keyed by entry-point
 * instance plus launching application instance, the other by entry-point instance plus the
 * multi-process host instance; restored splashes are also indexed by component key. When a window
 * is shown, the first matching container is taken out of every index and its splash hands over to
 * the window, while a fault or the delayed end-of-launch check puts all remaining splashes of the
 * entry point into an error state. Progress for an entry point flows through one replaying
 * subject, to which registered splashes subscribe.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using Common.Logging;
using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.Threading;
using GarlaTro.Magneto.MissionControl.UI.Components;
using GarlaTro.UI.Contracts.Windows;
using BrariVan.Shell.Contracts.Modularity;
using GarlaTro.Magneto.Ambassador.Contracts;

namespace GarlaTro.Magneto.MissionControl.UI
{
    internal sealed class SplashScreenController : ISplashScreenController, IEntryPointObserver, IMissionControlEntryPointInstanceProgressObserverFactory
    {
        private static readonly ILog Logger = LogManager.GetLogger<SplashScreenController>();
        /// <summary>
        /// Grace period after a launch ends: splashes still unclaimed when it elapses are put into
        /// the error state by OnEndLaunchEntryPoint.
        /// </summary>
        private static readonly TimeSpan EntryPointLaunchTimeOut = TimeSpan.FromSeconds(5);
        /// <summary>
        /// Holds splashes created by OnBeginRestoreWindow, keyed by the restored window's component
        /// key, so OnShowWindow can match them exactly before trying the entry-point lists.
        /// </summary>
        private readonly ConcurrentDictionary<ComponentKey, SplashScreenContainer> _componentsToSplashes;
        /// <summary>
        /// Each container sits in two of these lists (see CreateSplashScreen). Each list is guarded
        /// by locking the list object itself, and lookups use GetOrAdd, so an unknown key yields,
        /// and leaves behind, an empty list.
        /// </summary>
        private readonly ConcurrentDictionary<ComponentKey, List<SplashScreenContainer>>  _entryPointsToSplashes;
        /// <summary>
        /// Holds one progress observer per entry point, created by TryCreate and removed again when
        /// its progress stream completes or errors.
        /// </summary>
        private readonly ConcurrentDictionary<DesktopShellApplicationEntryPointInstanceDto, ProgressReportObserver>  _entryPointObservers;
        private readonly IFactory<DesktopShellApplicationEntryPointInstanceDto, ISplashScreen> _splashScreenFactory;
        private readonly IDelayTaskFactory _delayTaskFactory;
        private readonly IMultiProcHostAmbassadorManager _multiProcHostAmbassadorManager;
        private readonly TaskScheduler _scheduler;

        public SplashScreenController(IFactory<DesktopShellApplicationEntryPointInstanceDto, ISplashScreen> splashScreenFactory ,
                                      IDelayTaskFactory delayTaskFactory, IMultiProcHostAmbassadorManager multiProcHostAmbassadorManager, TaskScheduler scheduler)
        {
            Guard.ArgumentIsNotNull( splashScreenFactory, nameof(splashScreenFactory) );
            Guard.ArgumentIsNotNull( delayTaskFactory, nameof(delayTaskFactory) );
            Guard.ArgumentIsNotNull(scheduler, nameof(scheduler));
            Guard.ArgumentIsNotNull(multiProcHostAmbassadorManager, nameof(multiProcHostAmbassadorManager));
            _splashScreenFactory = splashScreenFactory;
            _delayTaskFactory = delayTaskFactory;
            _multiProcHostAmbassadorManager = multiProcHostAmbassadorManager;
            _scheduler = scheduler;
            _componentsToSplashes = new ConcurrentDictionary<ComponentKey, SplashScreenContainer>();
            _entryPointsToSplashes = new ConcurrentDictionary<ComponentKey, List<SplashScreenContainer>>();
            _entryPointObservers = new ConcurrentDictionary<DesktopShellApplicationEntryPointInstanceDto, ProgressReportObserver>();
        }

        public Task OnBeginLaunchEntryPointAsync(DesktopShellApplicationEntryPointInstanceDto descriptor, DesktopShellOpenReason reason)
        {
            Guard.ArgumentIsNotNull( descriptor, nameof(descriptor) );

            // Only launches the user asked for get a splash here; other open reasons show nothing
            // unless a window is restored through OnBeginRestoreWindow.
            if (reason == DesktopShellOpenReason.User)
            {
                var container = CreateSplashScreen(descriptor);
                container.SplashScreen.Show();
                // Registering after Show lets an already existing progress observer replay its
                // latest report into the new splash.
                RegisterSplashScreen(container);
            }

            return ThreadingExtensions.TrueTask;
        }

        public void OnBeginRestoreWindow(ComponentKey componentKey, DesktopShellApplicationEntryPointInstanceDto descriptor, WindowLayout window)
        {
            Guard.ArgumentIsNotNull( componentKey, nameof(componentKey) );
            Guard.ArgumentIsNotNull( window, nameof(window) );
            Guard.ArgumentIsNotNull( descriptor, nameof(descriptor) );

            // Unlike a launch, this splash carries the restored window's own component key and is
            // shown at the saved layout, so OnShowWindow can pair it with exactly that window.
            var container = CreateSplashScreen(descriptor, componentKey);
            _componentsToSplashes[componentKey] = container;
            container.SplashScreen.Show(window);
            RegisterSplashScreen(container);
        }

        public Task<bool> OnShowWindow(ComponentKey componentKey, IAmbassadorWindowComponentDescriptor descriptor)
        {
            Guard.ArgumentIsNotNull( componentKey, nameof(componentKey) );
            Guard.ArgumentIsNotNull( descriptor, nameof(descriptor) );

            // Matching tries three keys in order: the component's own key (restored windows), then
            // the correlation id under the component's application instance, then the same id
            // under the host instance. The short-circuiting || stops at the first hit. Lists hand
            // out their oldest container first, so for two launches A then B of one entry point,
            // the first window shown takes A.
            var key = new ComponentKey(descriptor.CorrelationId, componentKey.ApplicationInstanceId);
            var multiProcHostEntryPointKey = new ComponentKey(descriptor.CorrelationId, _multiProcHostAmbassadorManager.MultiProcHostAmbassadorInstanceDescriptor.ApplicationInstanceId);

            Logger.DebugFormat("OnShowWindow {0}", key);
            if (TryRemoveFromComponents(componentKey, out var container) || TryRemoveFromEntryPoints(key, out container) ||
                TryRemoveFromEntryPoints(multiProcHostEntryPointKey, out container))
            {
                // Unsubscribing before the handover stops further progress reports from reaching a
                // splash that is closing.
                UnregisterSplashScreen(container);
                return container.SplashScreen.ShowWindowAndCloseSplashScreen(descriptor);
            }

            // A false result means no splash was waiting for this window.
            return ThreadingExtensions.FalseTask;
        }

        public void OnFaultedEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor, Exception error)
        {
            Guard.ArgumentIsNotNull( descriptor, nameof(descriptor) );
            Guard.ArgumentIsNotNull( error, nameof(error) );

            Logger.ErrorFormat("Entry point faulted - {0}. Removing all splashes", error, descriptor);

            // Removal empties the entry-point list before any Error call, so a window shown
            // afterwards can no longer claim these splashes.
            var containers = RemoveAllFromEntryPoints(descriptor);
            foreach (var container in containers)
            {
                container.SplashScreen.Error();
            }
        }

        public void OnEndLaunchEntryPoint(DesktopShellApplicationEntryPointInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull( descriptor, nameof(descriptor) );

            // The check is deferred. Splashes whose window was not shown within five seconds after
            // the launch ended are still listed and are failed then, while ones already claimed by
            // OnShowWindow are gone and untouched. ContinueWith runs the body whatever the delay
            // task's outcome, on the injected scheduler.
            _delayTaskFactory.Delay( EntryPointLaunchTimeOut ).ContinueWith( _ =>
                                                                             {
                                                                                 var containers = RemoveAllFromEntryPoints( descriptor );

                                                                                 if (containers.Count > 0)
                                                                                 {
                                                                                     Logger.ErrorFormat( "Entry point faulted - {0}. Window didn't appear in '{1}' timeout. Removing all splashes",
                                                                                                         descriptor,
                                                                                                         EntryPointLaunchTimeOut );
                                                                                     foreach (var container in containers)
                                                                                     {
                                                                                         container.SplashScreen.Error();
                                                                                     }
                                                                                 }
                                                                             }, _scheduler );
        }

        public bool TryCreate(DesktopShellEntryPointLaunchingEventDto descriptor, out IObserver<DesktopShellProgressDto> result)
        {
            Guard.ArgumentIsNotNull( descriptor, nameof(descriptor) );
            // GetOrAdd keeps one observer per entry point across repeated calls. The removal
            // callback fires when the returned subject is completed or errored, so a later
            // TryCreate for the same entry point starts a fresh observer.
            var observer = _entryPointObservers.GetOrAdd( descriptor.EntryPoint, key => new ProgressReportObserver( () => _entryPointObservers.TryRemove( key, out _ ) ) );
            // Splashes created before the progress stream existed are attached now. Only lists
            // stored under this entry point's key qualify, and Register ignores containers that
            // are already subscribed.
            RegisterSplashScreensInObserver( observer, key => CreateEntryPointKey( descriptor.EntryPoint ).Equals( key ) );
            result = observer.Subject;

            // This always reports success; the caller pushes progress into the returned subject.
            return true;
        }

        public void BringToFront(DesktopShellApplicationEntryPointInstanceDto descriptor)
        {
            var key = CreateEntryPointKey( descriptor );
            var containers = _entryPointsToSplashes.GetOrAdd( key, _ => new List<SplashScreenContainer>() );
            SplashScreenContainer[] containersToClose;
            lock ( containers )
            {
                // The list is copied under the lock and BringToFront is called outside it, so UI
                // calls never run while the list is locked.
                containersToClose = containers.ToArray();
            }
            foreach (var container in containersToClose)
            {
                container.SplashScreen.BringToFront();
            }
        }

        /// <summary>
        /// Pairs the entry-point instance id with the launching application's instance id;
        /// CreateMultiProcHostEntryPointKey below uses the same id with the host's instance id
        /// instead.
        /// </summary>
        private static ComponentKey CreateEntryPointKey(DesktopShellApplicationEntryPointInstanceDto descriptor)
        {
            return new ComponentKey(UiKey.Create( descriptor.EntryPoint.EntryPointInstanceId ), descriptor.Application.ApplicationInstanceId);
        } 
        private ComponentKey CreateMultiProcHostEntryPointKey(DesktopShellApplicationEntryPointInstanceDto descriptor)
        {
            return new ComponentKey(UiKey.Create( descriptor.EntryPoint.EntryPointInstanceId ), _multiProcHostAmbassadorManager.MultiProcHostAmbassadorInstanceDescriptor.ApplicationInstanceId);
        }

        private void RegisterSplashScreensInObserver(ProgressReportObserver observer, Func<ComponentKey, bool> predicate)
        {
            foreach (var entry in _entryPointsToSplashes)
            {
                List <SplashScreenContainer> splashes;
                lock (entry.Value)
                {
                    splashes = entry.Value.ToList();
                }
                foreach (var container in splashes)
                {
                    if (predicate(entry.Key))
                    {
                        observer.Register( container );
                    }
                }
            }
        }

        private void RegisterSplashScreen(SplashScreenContainer container)
        {
            // Without an observer yet, the splash stays unsubscribed until TryCreate attaches it.
            if (_entryPointObservers.TryGetValue( container.EntryPointInstance, out var observer ))
            {
                observer.Register( container );
            }
        }

        private void UnregisterSplashScreen(SplashScreenContainer container)
        {
            if (_entryPointObservers.TryGetValue( container.EntryPointInstance, out var observer ))
            {
                observer.Unregister( container );
            }
        }

        private SplashScreenContainer CreateSplashScreen(DesktopShellApplicationEntryPointInstanceDto entryPoint)
        {
            // Launched splashes get a component key with an empty UI key. They are never put into
            // _componentsToSplashes and are found only through the entry-point lists.
            return CreateSplashScreen( entryPoint, new ComponentKey( UiKey.Empty, entryPoint.Application.ApplicationInstanceId ) );
        }

        private SplashScreenContainer CreateSplashScreen(DesktopShellApplicationEntryPointInstanceDto entryPoint, ComponentKey componentKey)
        {
            var splashScreen = _splashScreenFactory.Create( entryPoint );
            var inProcEntryPointKey = CreateMultiProcHostEntryPointKey( entryPoint );
            var container = new SplashScreenContainer( splashScreen, componentKey, inProcEntryPointKey );
            var key = CreateEntryPointKey( entryPoint );
            // When the launching application instance is the host itself, both keys are equal, the
            // same list comes back twice and the container is added to it twice. The removal paths
            // remove under both keys, which takes out both copies.
            var entryPointContainers = _entryPointsToSplashes.GetOrAdd( key, _ => new List<SplashScreenContainer>() );
            var inProcEntryPointContainers = _entryPointsToSplashes.GetOrAdd( inProcEntryPointKey, _ => new List<SplashScreenContainer>() );
            lock (entryPointContainers)
            {
                entryPointContainers.Add( container );
                inProcEntryPointContainers.Add( container );
            }
            return container;
        }

        private bool TryRemoveFromComponents(ComponentKey componentKey, out SplashScreenContainer container)
        {
            if (!_componentsToSplashes.TryRemove( componentKey, out container ))
            {
                return false;
            }

            // A restored splash is also present in the entry-point list, so it is removed there as
            // well to keep the timeout and fault paths from raising its error state later. It is
            // removed from the host-keyed list too, so no later window takes it.
            RemoveFromEntryPointList( CreateEntryPointKey( container.EntryPointInstance ), container );
            RemoveFromEntryPointList( container.InProcEntryPointKey, container );
            return true;
        }

        private bool TryRemoveFromEntryPoints(ComponentKey entryPointKey, out SplashScreenContainer container)
        {
            container = null;
            var entryPointContainers = _entryPointsToSplashes.GetOrAdd( entryPointKey, _ => new List<SplashScreenContainer>() );
            lock (entryPointContainers)
            {
                if (entryPointContainers.Count > 0)
                {
                    // Index 0 is the oldest container added under this key, which gives first-in,
                    // first-out matching.
                    container = entryPointContainers[0];
                    entryPointContainers.RemoveAt( 0 );
                }
            }
            if (container != null)
            {
                // Besides the list it came from, the matched container is also removed from the
                // host-keyed list and from the entry-point-keyed list.
                RemoveFromEntryPointList( container.InProcEntryPointKey, container );
                RemoveFromEntryPointList( CreateEntryPointKey(container.EntryPointInstance), container );
            }
            return container != null;
        }

        private void RemoveFromEntryPointList(ComponentKey entryPointKey, SplashScreenContainer container)
        {
            var entryPointContainers = _entryPointsToSplashes.GetOrAdd( entryPointKey, _ => new List<SplashScreenContainer>() );
            lock (entryPointContainers)
            {
                entryPointContainers.Remove( container );
            }
        }

        private List<SplashScreenContainer> RemoveAllFromEntryPoints(DesktopShellApplicationEntryPointInstanceDto descriptor)
        {
            var key = CreateEntryPointKey( descriptor );
            var entryPointContainers = _entryPointsToSplashes.GetOrAdd( key, _ => new List<SplashScreenContainer>() );
            List<SplashScreenContainer> containers;
            lock (entryPointContainers)
            {
                containers = entryPointContainers.ToList();
                // Copying and clearing happen inside one lock, so containers returned by this call
                // are not returned again by a later fault or timeout call for the same entry
                // point.
                entryPointContainers.Clear();
            }

            // The loop also drops the restored-window index entry. It removes the whole host-keyed
            // list from the map rather than just these containers, so a later GetOrAdd on that key
            // starts from a new empty list.
            foreach (var container in containers)
            {
                _componentsToSplashes.TryRemove( container.ComponentKey, out _ );
                _entryPointsToSplashes.TryRemove( container.InProcEntryPointKey, out _ );
            }
            return containers;
        }

        /// <summary>
        /// Pairs a splash with the keys it was indexed under. No equality override is present, so
        /// dictionary and list lookups match containers by reference identity.
        /// </summary>
        private sealed class SplashScreenContainer
        {
            private readonly ISplashScreen _splashScreen;
            private readonly ComponentKey _componentKey;
            private readonly ComponentKey _inProcEntryPointKey;

            public SplashScreenContainer(ISplashScreen splashScreen, ComponentKey componentKey, ComponentKey inProcEntryPointKey)
            {
                _splashScreen = splashScreen;
                _componentKey = componentKey;
                _inProcEntryPointKey = inProcEntryPointKey;
            }

            public ComponentKey ComponentKey => _componentKey;
            public ISplashScreen SplashScreen => _splashScreen;
            /// <summary>
            /// The entry point is read back from the splash rather than stored, and it is the key
            /// used to find the progress observer.
            /// </summary>
            public DesktopShellApplicationEntryPointInstanceDto EntryPointInstance => _splashScreen.EntryPoint;
            public ComponentKey InProcEntryPointKey => _inProcEntryPointKey;

        }

        private sealed class ProgressReportObserver
        {
            /// <summary>
            /// Buffer size 1 means a splash that subscribes late immediately receives the most
            /// recent progress value, not the whole history.
            /// </summary>
            private readonly ReplaySubject<DesktopShellProgressDto> _subject = new ReplaySubject<DesktopShellProgressDto>(1);
            private readonly ConcurrentDictionary<SplashScreenContainer, IDisposable> _subscriptions = new ConcurrentDictionary<SplashScreenContainer, IDisposable>();

            public ProgressReportObserver(Action complete)
            {
                // Values are ignored here; this subscription only turns completion or error of the
                // progress stream into the removal callback.
                _subject.Subscribe( c => { }, _ => complete(), complete );
            }

            public ISubject<DesktopShellProgressDto> Subject => _subject;

            public void Register(SplashScreenContainer container)
            {
                if (_subscriptions.ContainsKey( container ))
                {
                    return;
                }
                var task = _subject.Subscribe( container.SplashScreen.Report );
                // Subscriptions are keyed by splash container. A container is subscribed at most
                // once.
                if (!_subscriptions.TryAdd( container, task ))
                {
                    // The subscription that lost a concurrent Register race is disposed, so the
                    // splash does not receive each report twice.
                    task.Dispose();
                }
            }

            public void Unregister(SplashScreenContainer container)
            {
                if (_subscriptions.TryRemove( container, out var task ))
                {
                    // Disposing stops reports to this splash only; the subject and other
                    // subscribed splashes are unaffected.
                    task.Dispose();
                }
            }
        }
    }
}
