/*
 * Holds the toolbar's shared runtime state and raises events when that state changes. The state
 * covers the session, configuration, location, connected location, and the startup, shutdown and
 * safe-mode flags. Many fields are read and written under one ReaderWriterLockSlim, and events are
 * raised only after that lock is released. A session is set by LoggedIn, LoggedInInBackground or
 * UpdateSaml and removed by InvalidateSession or InvalidateBackgroundSession. Both removal methods
 * work in two phases: the "invalidating" handlers register async operations, which are awaited
 * before the session is cleared, and then the "invalidated" handlers receive the old session.
 * Shutdown works the same way: TryStartShutdown marks it once, then OnToolbarShuttingDown and
 * OnToolbarShutdown await the operations their handlers register.
 */
using Common.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.Synchronization;
using BrariVan.Toolbar.Foundation.Threading;

namespace BrariVan.Toolbar.Foundation.ToolbarContext
{
    public class ToolbarContext : IWritableToolbarContext
    {
        private static readonly ILog Log = LogManager.GetLogger<ToolbarContext>();
        /// <summary>
        /// Guards the mutable fields below. The parameterless constructor creates a lock without
        /// recursion, so a thread that holds the write lock and then enters a locked getter would
        /// throw LockRecursionException. For this reason events are raised after the lock is
        /// released, since a handler that reads a property would otherwise fail.
        /// </summary>
        private readonly ReaderWriterLockSlim _writeLock = new ReaderWriterLockSlim();

        private volatile bool _isNgLiteInstance;
        /// <summary>
        /// Not volatile like its neighbours, because C# does not allow volatile on a
        /// Nullable&lt;T&gt; field; it is only read and written under _writeLock instead.
        /// </summary>
        private LoginType? _parentLoginType;
        private volatile bool _isShuttingDown;
        private volatile IConnectedLocation _connectedLocation;
        private volatile ISession _session;
        private volatile ILocalConfiguration _configuration;
        private volatile bool _isSessionInvalidated;
        private volatile ILocation _location;
        private volatile bool _isAuthenticated;
        /// <summary>
        /// True from the start of InvalidateSession until its finally block, covering both event
        /// phases; AuthenticatedWithSaml reports false during that window.
        /// </summary>
        private volatile bool _sessionInvalidating;
        private volatile bool _toolbarHasStarted;
        private volatile bool _isWebSsoAvailable;
        private volatile bool _isCidpAvailable;
        private volatile bool _isCidpOnpremAvailable;

        /// <summary>
        /// A new Guid for each context instance, logged by the constructor so that log lines can be
        /// tied to one toolbar run.
        /// </summary>
        public Guid ToolbarSessionId { get; } = Guid.NewGuid();

        /// <summary>
        /// Every event starts with an empty handler, so raising it never meets a null delegate; the
        /// default lambda is never removed, even when all subscribers unsubscribe.
        /// </summary>
        public event Action<ISession> Authenticated = _ => { };
        public event Action<ISession> AuthenticatedInBackground = _ => { };
        public event Action<ISession> ComplementarySamlUpdated = _ => { };
        public event Action ToolbarStarted = () => { };
        public event Action<NextInstanceStartupEventArgs> NextInstanceStartup = (NextInstanceStartupEventArgs args) => { };
        public event Action<bool> ToolbarSafeModeChanged = (bool _) => { };

        public event Action<ILocation> LocationSet = _ => { };
        /// <summary>
        /// Events of this kind give handlers a callback; each delegate a handler passes to it is
        /// collected, and the raising method awaits it before moving on.
        /// </summary>
        public event Action<RegisterAsyncOperation> SessionInvalidating = _ => { };
        public event Action<RegisterAsyncOperation> BackgroundSessionInvalidating = _ => { };
        public event Action<ISession, RegisterAsyncOperation> SessionInvalidated = (_, __) => { };
        public event Action<ISession, RegisterAsyncOperation> BackgroundSessionInvalidated = (_, __) => { };
        public event Action<RegisterAsyncOperation> ToolbarShuttingDown = _ => { };
        public event Action<RegisterAsyncOperation> ToolbarShutdown = _ => { };
        public event Action<FailedToStartEventArgs> ToolbarFailedToStart = delegate { };
        /// <summary>
        /// Completed by OnToolbarStarted and exposed as WaitTillToolbarStarted, so callers can
        /// await startup instead of polling ToolbarHasStarted.
        /// </summary>
        private readonly TaskCompletionSource _waitTillToolbarStartedTaskCompletionSource = new TaskCompletionSource();
        /// <summary>
        /// Upper bound for each of the two handler phases of InvalidateSession, applied only when
        /// cutoff is true; if both phases run to the limit, the method takes about four minutes.
        /// </summary>
        private readonly TimeSpan _sessionInvalidationEventHandlingTimeout = TimeSpan.FromMinutes(2);
        private volatile bool _isToolbarSafeModeOn;
        private string _userNameAfterFirstAuthentication;

        public ToolbarContext()
        {
            Log.Debug($"Toolbar context initialized, toolbar session id:{ToolbarSessionId}");
        }

        public void SetIsNgLiteInstance(bool isNgLiteInstance)
        {
            _isNgLiteInstance = isNgLiteInstance;
        }

        public void SetParentLoginType(LoginType? parentLoginType)
        {
            using (_writeLock.GetWriteLock())
            {
                _parentLoginType = parentLoginType;
            }
        }

        public bool IsNgLiteInstance
        {
            get
            {
                using (_writeLock.GetReadLock())
                {
                    return _isNgLiteInstance;
                }
            }
        }

        public LoginType? ParentLoginType
        {
            get
            {
                using (_writeLock.GetReadLock())
                {
                    return _parentLoginType;
                }
            }
        }

        public ILocalConfiguration Configuration
        {
            get
            {
                using (_writeLock.GetReadLock())
                {
                    return _configuration;
                }
            }
        }
        public ISession Session
        {
            get
            {
                using (_writeLock.GetReadLock())
                {
                    return _session;
                }
            }
        }

        public string UserNameAfterFirstAuthentication
        {
            get
            {
                using (_writeLock.GetReadLock())
                {
                    return _userNameAfterFirstAuthentication;
                }
            }
        }

        public IConnectedLocation ConnectedLocation
        {
            get
            {
                using (_writeLock.GetReadLock())
                {
                    return _connectedLocation;
                }
            }
        }

        public bool IsShuttingDown
        {
            get
            {
                using (_writeLock.GetReadLock())
                {
                    return _isShuttingDown;
                }
            }
        }

        public bool IsSessionInvalidated
        {
            get
            {
                using (_writeLock.GetReadLock())
                {
                    return _isSessionInvalidated;
                }
            }
        }

        public bool AuthenticatedWithSaml
        {
            get
            {
                using (_writeLock.GetReadLock())
                {
                    // False while an invalidation is running even though _session is still set,
                    // because InvalidateSession clears _session only after the invalidating
                    // handlers finish.
                    return !_sessionInvalidating && _session != null && _session.SamlAssertion != null;
                }
            }
        }

        public bool IsSessionInvalidating
        {
            get
            {
                using (_writeLock.GetReadLock())
                {
                    return _sessionInvalidating;
                }
            }
        }

        /// <summary>
        /// These setters write the volatile field without taking the lock and raise no change
        /// event; the comparison only skips a write of the same value.
        /// </summary>
        public bool IsWebSsoAvailable
        {
            get => _isWebSsoAvailable;
            set
            {
                if (_isWebSsoAvailable != value)
                {
                    _isWebSsoAvailable = value;
                }
            }
        }

        public bool IsCidpAvailable
        {
            get => _isCidpAvailable;
            set
            {
                if (_isCidpAvailable != value)
                {
                    _isCidpAvailable = value;
                }
            }
        }

        public bool IsCidpOnpremAvailable
        {
            get
            {
                using (_writeLock.GetReadLock())
                {
                    return _isCidpOnpremAvailable;
                }
            }
            set
            {
                if (_isCidpOnpremAvailable != value)
                {
                    _isCidpOnpremAvailable = value;
                }
            }
        }

        public bool ToolbarHasStarted
        {
            get
            {
                using (_writeLock.GetReadLock())
                {
                    return _toolbarHasStarted;
                }
            }
        }

        /// <summary>
        /// Dereferences Configuration, so UpdateLocalConfiguration must have been called with a
        /// non-null value first; before that, this getter throws NullReferenceException.
        /// </summary>
        public bool DisableAuthFallback
        {
            get
            {
                return Configuration.ForceDisableAuthFallback;
            }
        }

        /// <summary>
        /// Set by SetCurrentManifest without the lock; null until that method is called.
        /// </summary>
        public IToolbarComponentManifestDto CurrentManifest { get; private set; }

        public ILocation Location
        {
            get
            {
                using (_writeLock.GetReadLock())
                {
                    return _location;
                }
            }
        }

        public bool IsAuthenticated
        {
            get
            {
                using (_writeLock.GetReadLock())
                {
                    return _isAuthenticated;
                }
            }
        }
        public bool IsToolbarSafeModeOn
        {
            get
            {
                using (_writeLock.GetReadLock())
                {
                    return _isToolbarSafeModeOn;
                }
            }
        }

        public IToolbarContext Context
        {
            get
            {
                return this;
            }
        }

        public void UpdateConnectedLocationName(string connectedLocationName, ConnectedLocationUpdateSource source = ConnectedLocationUpdateSource.Unknown)
        {
            using (_writeLock.GetWriteLock())
            {
                // Uses case-sensitive ordinal string.Equals, so with a current name "EU1", the
                // input "eu1" creates and logs a new ConnectedLocation, while "EU1" again changes
                // nothing.
                if(_connectedLocation == null || !_connectedLocation.Name.Equals(connectedLocationName))
                {
                    _connectedLocation = new ConnectedLocation(connectedLocationName);
                    Log.Info($"Connection changed to: {_connectedLocation.Name}, calculated region: {_connectedLocation.Region}, update source: {source}");
                }
            }
        }

        /// <summary>
        /// Check and set happen under one write lock, so among concurrent callers exactly one gets
        /// true; every later call returns false, because the flag is never reset.
        /// </summary>
        public bool TryStartShutdown()
        {
            using (_writeLock.GetWriteLock())
            {
                if (_isShuttingDown)
                {
                    return false;
                }

                _isShuttingDown = true;
                return true;
            }
        }

        public async Task OnToolbarShuttingDown()
        {
            var shuttingDownTasks = new List<Task>();
            Log.Debug("Raising ShuttingDown Event");
            // Each registered delegate is handed to TaskHelper.ScheduleOnThreadPool rather than
            // being invoked here, and its task is wrapped with LogAndIgnoreExceptions before it is
            // collected.
            ToolbarShuttingDown(task => shuttingDownTasks.Add(TaskHelper.ScheduleOnThreadPool(task).LogAndIgnoreExceptions(Log, "Exception while performing shutting down task")));
            await TaskHelper.WhenAll(shuttingDownTasks.ToArray());
            Log.Debug("ShuttingDown operations completed");
        }

        public async Task OnToolbarShutdown()
        {
            var shutdownTasks = new List<Task>();
            Log.Debug("Raising Shutdown Event");
            // Here each registered delegate is invoked directly on the raising thread, and its
            // task is collected without the LogAndIgnoreExceptions wrapping used in the
            // shutting-down phase.
            ToolbarShutdown(task => shutdownTasks.Add(task.Invoke()));
            await TaskHelper.WhenAll(shutdownTasks.ToArray());
            Log.DebugFormat("Shutdown operations completed");
        }

        /// <summary>
        /// With cutoff false, each phase waits for every registered operation however long it
        /// takes; with cutoff true, each phase is bounded by
        /// _sessionInvalidationEventHandlingTimeout.
        /// </summary>
        public async Task InvalidateSession(bool cutoff = false)
        {
            Log.Debug("Invalidating session");
            using (_writeLock.GetWriteLock())
            {
                // With no session there is nothing to invalidate; returning before the try leaves
                // _sessionInvalidating untouched and raises no events.
                if (_session == null)
                {
                    return;
                }
                _sessionInvalidating = true;
            }
            try
            {
                var invalidatingTasks = new List<Task>();
                Log.Debug("Raising SessionInvalidating event");
                SessionInvalidating(task => invalidatingTasks.Add(task.Invoke()));
                Log.Debug("Awaiting SessionInvalidating event handlers");
                // Each task is wrapped before WhenAll, so a failing handler is logged and the
                // remaining ones are still awaited.
                Task completeInvalidatingTask = TaskHelper.WhenAll(invalidatingTasks.Select(x => x.LogAndIgnoreExceptions(Log, "Error in a session invalidating task")));
                if (cutoff)
                {
                    // The timeout result is itself logged and ignored, so when the limit expires
                    // the method carries on and clears the session instead of throwing.
                    completeInvalidatingTask = completeInvalidatingTask.TimeoutAfter(_sessionInvalidationEventHandlingTimeout).LogAndIgnoreExceptions(Log, "Failed to complete all SessionInvalidating events");
                }
                await completeInvalidatingTask;
                Log.Debug("SessionInvalidating event handlers completed");
                ISession invalidatedSession;
                using (_writeLock.GetWriteLock())
                {
                    // Checked again because the session may have been cleared while the handlers
                    // ran, for example by InvalidateBackgroundSession or a concurrent
                    // InvalidateSession; the finally block still resets _sessionInvalidating on
                    // this return.
                    if (_session == null)
                    {
                        return;
                    }
                    // Captured before clearing, so SessionInvalidated handlers receive the old
                    // session even though Session now returns null.
                    invalidatedSession = _session;
                    _session = null;
                    _isSessionInvalidated = true;
                    _isAuthenticated = false;
                }
                var invalidatedTasks = new List<Task>();
                Log.Debug("Raising SessionInvalidated event");
                SessionInvalidated(invalidatedSession, task => invalidatedTasks.Add(task.Invoke()));
                Log.Debug("Awaiting SessionInvalidated event handlers");
                Task completeInvalidatedTask = TaskHelper.WhenAll(invalidatedTasks.Select(x=>x.LogAndIgnoreExceptions(Log, "Error in a session invalidated task")));
                if (cutoff)
                {
                    completeInvalidatedTask = completeInvalidatedTask.TimeoutAfter(_sessionInvalidationEventHandlingTimeout).LogAndIgnoreExceptions(Log, "Failed to complete all SessionInvalidated events");
                }
                await completeInvalidatedTask;
                Log.Debug("SessionInvalidated event handlers completed");
            }
            finally
            {
                // Runs on every exit after the flag was set, including the early return and
                // exceptions, so IsSessionInvalidating and AuthenticatedWithSaml do not stay
                // stuck.
                using (_writeLock.GetWriteLock())
                {
                    _sessionInvalidating = false;
                }
            }
            Log.Info("Session invalidated");
        }
        /// <summary>
        /// Removes the session without setting _sessionInvalidating and leaves
        /// _isSessionInvalidated and _isAuthenticated as they are, so IsAuthenticated stays true;
        /// handler tasks are awaited without the timeout or per-task exception wrapping of
        /// InvalidateSession.
        /// </summary>
        public async Task InvalidateBackgroundSession()
        {
            Log.Debug("Invalidating background session");
            ISession expiredSession;
            using (_writeLock.GetWriteLock())
            {
                if (_session == null)
                {
                    return;
                }
                // Captured so that BackgroundSessionInvalidated handlers get the session that was
                // current when the method started.
                expiredSession = _session;
            }
            var invalidatingTasks = new List<Task>();
            Log.Debug("Raising BackgroundSessionInvalidating event");
            BackgroundSessionInvalidating(task => invalidatingTasks.Add(task.Invoke()));
            Log.Debug("Awating BackgroundSessionInvalidating event handlers");
            await TaskHelper.WhenAll(invalidatingTasks.ToArray());
            Log.Debug("BackgroundSessionInvalidating event handlers completed");
            using (_writeLock.GetWriteLock())
            {
                _session = null;
            }
            var invalidatedTasks = new List<Task>();
            Log.Debug("Raising BackgroundSessionInvalidated event");
            BackgroundSessionInvalidated(expiredSession, task => invalidatedTasks.Add(task.Invoke()));
            Log.Debug("Awating BackgroundSessionInvalidated event handlers");
            await TaskHelper.WhenAll(invalidatedTasks.ToArray());
            Log.Info("Background session invalidated");
        }

        public void LoggedIn(ISession session)
        {
            Log.Debug("Applying new session");
            using (_writeLock.GetWriteLock())
            {
                // Only the first login fills this: logging in as "a" and then as "b" leaves
                // UserNameAfterFirstAuthentication as "a" while Session.UserLogin becomes "b", and
                // no invalidation clears it.
                _userNameAfterFirstAuthentication = _userNameAfterFirstAuthentication ?? session.UserLogin;
                _session = session;
                _isSessionInvalidated = false;
                _isAuthenticated = true;
            }
            Log.Debug("Raising Authenticated event");
            Authenticated(session);
            Log.Info("New session applied");
        }

        /// <summary>
        /// Replaces the session but leaves _isAuthenticated and _isSessionInvalidated unchanged,
        /// so, unlike LoggedIn, it does not undo an earlier InvalidateSession.
        /// </summary>
        public void LoggedInInBackground(ISession session)
        {
            Log.Debug("Applying new background session");
            using (_writeLock.GetWriteLock())
            {
                _session = session;
            }
            Log.Debug("Raising AuthenticatedInBackground event");
            AuthenticatedInBackground(session);
            Log.Info("Applied new background session");
        }

        /// <summary>
        /// Only the SAML assertions may differ from the current session. Throws if no session is
        /// set. The comparison and the assignment share one lock, so a login made meanwhile is kept.
        /// </summary>
        public void UpdateSaml(ISession session)
        {
            using (_writeLock.GetWriteLock())
            {
                if(!Equals(session.IdentityProvider,_session.IdentityProvider) ||
                   !Equals(session.UserLogin, _session.UserLogin) ||
                   !Equals(session.LoginType, _session.LoginType) ||
                   !Equals(session.IsRbasUser, _session.IsRbasUser) ||
                   !Equals(session.IsDigipassMigration, _session.IsDigipassMigration) ||
                   !Equals(session.HasSecurityQuestions, _session.HasSecurityQuestions) ||
                   !Equals(session.ConnectionType, _session.ConnectionType) ||
                   !Equals(session.ExpiryDateUtc, _session.ExpiryDateUtc) ||
                   !Equals(session.LastLoginTimeUtc, _session.LastLoginTimeUtc) ||
                   !Equals(session.PasswordRemainingDays, _session.PasswordRemainingDays) ||
                   !Equals(session.LinkedSecondaryLogins, _session.LinkedSecondaryLogins))
                {
                    throw new InvalidOperationException("UpdateSaml method may not change session properties other than SamlAssertion or CidpSamlAssertion");
                }
                Log.Debug("Applying updated session");
                _session = session;
            }
            Log.Debug("Raising ComplementarySamlUpdated event");
            ComplementarySamlUpdated(session);
            Log.Info("Applied updated session");
        }

        public void UpdateLocalConfiguration(ILocalConfiguration localConfiguration)
        {
            // Stored without the lock; because the field is volatile, readers of Configuration see
            // the new reference.
            _configuration = localConfiguration;
        }

        public void UpdateLocation(ILocation location)
        {
            Argument.RequireNotNull(location, nameof(location));
            Log.DebugFormat("Updating current location to: {0}", location.Name);
            using (_writeLock.GetWriteLock())
            {
                _location = location;
            }
            LocationSet(location);
        }

        public void NotifyToolbarSafeModeOn()
        {
            SetToolbarSafeMode(true);
        }

        public void NotifyToolbarSafeModeOff()
        {
            SetToolbarSafeMode(false);
        }

        public void SetCurrentManifest(IToolbarComponentManifestDto manifest)
        {
            CurrentManifest = manifest;
        }

        /// <summary>
        /// Both Notify methods route here, and ToolbarSafeModeChanged fires on every call, even
        /// when the value is unchanged.
        /// </summary>
        private void SetToolbarSafeMode(bool isToolbarSafeModeOn)
        {
            using (_writeLock.GetWriteLock())
            {
                _isToolbarSafeModeOn = isToolbarSafeModeOn;
            }
            ToolbarSafeModeChanged(isToolbarSafeModeOn);
        }

        public void OnToolbarStarted()
        {
            // The flag is set before the completion source completes, so continuations resumed
            // from WaitTillToolbarStarted already see ToolbarHasStarted as true; the flag is
            // written without the lock.
            _toolbarHasStarted = true;
            _waitTillToolbarStartedTaskCompletionSource.TryComplete();
            ToolbarStarted();
        }

        public void OnToolbarFailedToStart(FailedToStartEventArgs args)
        {
            ToolbarFailedToStart(args);
        }

        public void OnNextInstanceStartup(NextInstanceStartupEventArgs args)
        {
            Log.DebugFormat("Next instance started with args {{{0}}}.", args);
            NextInstanceStartup(args);
        }

        public Task WaitTillToolbarStarted => _waitTillToolbarStartedTaskCompletionSource.Task;
    }
}
