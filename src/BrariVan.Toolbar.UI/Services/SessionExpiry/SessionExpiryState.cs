/*
 * Holds the state shared across the session-expiry flow: a snapshot of the running narrow-session
 * applications guarded by a nesting counter, a force-restart signal that replays its last value, a
 * background relogin state stream and a restart-confirmation event. MemorizeExpiringApplications
 * takes the snapshot only for the outermost caller, and ExpiredApps returns it only while some
 * caller still holds its disposable. ReloginState forwards live state changes and replays Started
 * to late subscribers.
 */
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Model.SessionExpiry;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;

namespace BrariVan.Toolbar.UI.Services.SessionExpiry
{
    [ManualRegistration]
    sealed class SessionExpiryState : ISessionExpiryState, ISessionRestartConfirmationService
    {
        private readonly IRunningApplicationRepository _runningApplicationRepository;
        private readonly ReplaySubject<Unit> _forceRestartSubject = new ReplaySubject<Unit>(1);
        private readonly Subject<BackgroundReloginState> _reloginStateSubject = new Subject<BackgroundReloginState>();
        private readonly object _sync = new object();
        /// <summary>
        /// Count of open MemorizeExpiringApplications scopes; the snapshot is visible through
        /// ExpiredApps only while this is above zero.
        /// </summary>
        private int _runningApplicationSuspendedMarker;
        private ILaunchable[] _appsThatWillBeClosedOnSessionInvalidate;
        /// <summary>
        /// The last state passed to NotifyAboutBackgroundReloginStateChanged; null until the first
        /// notification.
        /// </summary>
        private BackgroundReloginState? _lastState;

        public SessionExpiryState(IRunningApplicationRepository runningApplicationRepository)
        {
            _runningApplicationRepository = runningApplicationRepository;

            // Each subscriber first gets Started if that is the latest state, so a subscriber
            // arriving mid-relogin sees it in progress; any other last state, such as Completed,
            // is not replayed, and only later changes arrive.
            ReloginState = Observable.Create<BackgroundReloginState>(observer =>
            {
                if (_lastState == BackgroundReloginState.Started)
                {
                    observer.OnNext(BackgroundReloginState.Started);
                }

                return _reloginStateSubject.Subscribe(observer);
            });
        }

        /// <summary>
        /// An observable that fires whenever the need to restart all applications arises.
        /// The last (most recent) value is buffered even if no subscriber has arrived 
        /// and is delivered to every subscriber immediately on subscription.
        /// </summary>
        public IObservable<Unit> ForceRestartAll => _forceRestartSubject;

        public IObservable<BackgroundReloginState> ReloginState { get; }

        public event Action SessionRestartConfirmed = () => { };

        public ILaunchable[] ExpiredApps
        {
            get
            {
                // With no open scope the result is a new empty array, never the old snapshot; this
                // also covers the time before any snapshot exists, when the field is still null.
                return _runningApplicationSuspendedMarker <= 0
                    ? new ILaunchable[0]
                    : _appsThatWillBeClosedOnSessionInvalidate; // in the marker is greater than zero, apps expired apps are memoized in advance and doesn't depend on the current state of RunningApplicationRepository
            }
        }

        public IDisposable MemorizeExpiringApplications()
        {
            lock (_sync)
            {
                // Only the caller that raises the count from 0 to 1 takes a snapshot; nested
                // callers reuse it. Example: two overlapping calls push the count to 2 with one
                // snapshot, and after both dispose it is 0 and ExpiredApps is empty again.
                if (Interlocked.Increment(ref _runningApplicationSuspendedMarker) <= 1)
                {
                    MemorizeExpiringApplicationsCore();
                }
            }

            // Disposable.Create runs its action at most once, so disposing a scope twice
            // decrements only once; the array is not cleared, just hidden, and is replaced on the
            // next 0-to-1 transition.
            return Disposable.Create(() => Interlocked.Decrement(ref _runningApplicationSuspendedMarker));
        }

        public void ConfirmSessionRestart()
        {
            SessionRestartConfirmed.Invoke();
        }

        public void SetRestartAllRequired()
        {
            _forceRestartSubject.OnNext(Unit.Default);
        }

        public void NotifyAboutBackgroundReloginStateChanged(BackgroundReloginState state)
        {
            // Stored before publishing, so ReloginState's replay check reflects this state for any
            // subscriber arriving afterwards.
            _lastState = state;
            _reloginStateSubject.OnNext(state);
        }
        
        private void MemorizeExpiringApplicationsCore()
        {
            _appsThatWillBeClosedOnSessionInvalidate = _runningApplicationRepository
                .GetNarrowSessionApplications()
                .Select(x => x.Launchable)
                .ToArray();
        }
    }
}
