/*
 * Holds the shared runtime state of the toolbar process and raises events when that state changes:
 * session and authentication flags, location, connection, configuration, safe mode, and startup
 * and shutdown status. Most of the state is written and read under one ReaderWriterLockSlim, and
 * events are raised after the lock is released. Session invalidation and shutdown use a
 * registration pattern: raising the event hands each subscriber a callback through which it
 * enlists asynchronous work, and the context awaits all enlisted tasks before moving on.
 * Invalidation runs in two phases: Invalidating while the session still exists, and Invalidated
 * after it has been cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.DataAccess;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.Model.Configuration;
using BrariVan.Toolbar.Foundation.Synchronization;
using BrariVan.Toolbar.Foundation.Threading;

namespace BrariVan.Toolbar.Foundation.Model
{
  public class ToolbarContext : IWritableToolbarContext
  {
    private static readonly ILog Log = LogManager.GetLogger<ToolbarContext>();

    /// <summary>
    /// Created with the default no-recursion policy, so code holding the write lock cannot take the
    /// read lock; events are therefore raised only after the lock is released, which lets handlers
    /// read the properties.
    /// </summary>
    private readonly ReaderWriterLockSlim _writeLock = new ReaderWriterLockSlim();
    /// <summary>
    /// Applied only when InvalidateSession is called with cutoff true, and separately to each of
    /// its two phases, so the total wait can reach twice this long.
    /// </summary>
    private readonly TimeSpan _sessionInvalidationEventHandlingTimeout = TimeSpan.FromMinutes(2);

    /// <summary>
    /// Fields are volatile as well as lock-guarded; SetIsNgLiteInstance, UpdateLocalConfiguration
    /// and OnToolbarStarted write their fields without taking the lock.
    /// </summary>
    private volatile bool _isNgLiteInstance;
    private LoginType? _parentLoginType;

    private volatile bool _isShuttingDown;
    private volatile IConnectedLocation _connectedLocation;
    private volatile ISession _session;
    private volatile ILocalConfiguration _configuration;
    private volatile bool _isSessionInvalidated;
    private volatile ILocation _location;
    private volatile bool _isAuthenticated;
    private volatile bool _sessionInvalidating;
    private volatile bool _toolbarHasStarted;
    private volatile bool _isToolbarSafeModeOn;
    private readonly TaskCompletionSource _waitTillToolbarStartedTaskCompletionSource = new TaskCompletionSource();
    /// <summary>
    /// Set by the first LoggedIn call only and kept through later logins and invalidations.
    /// </summary>
    private string _userNameAfterFirstAuthentication;

    /// <summary>
    /// A new random identifier for each context instance, logged at construction.
    /// </summary>
    public Guid ToolbarSessionId { get; } = Guid.NewGuid();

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
          // True only when no invalidation is in progress and the current session carries a
          // non-null SamlAssertion.
          return !_sessionInvalidating && _session is {
            SamlAssertion: { }
          };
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
    /// Reads through Configuration, so UpdateLocalConfiguration must have supplied a configuration
    /// first; before that, Configuration is null.
    /// </summary>
    public bool DisableAuthFallback => Configuration.ForceDisableAuthFallback;

    /// <summary>
    /// Set and read without the lock, unlike the other state.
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

    /// <summary>
    /// If toolbar safe mode is on it means that there are connection problems (ex. time outs) with 
    /// crucial server side services and we are waiting for recovery.
    /// </summary>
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

    /// <summary>
    /// Every event starts with an empty handler, so it can be raised without a null check even when
    /// nobody has subscribed.
    /// </summary>
    public event Action<ISession> Authenticated = _ => { };
    public event Action<ISession> AuthenticatedInBackground = _ => { };
    public event Action ToolbarStarted = () => { };
    public event Action<NextInstanceStartupEventArgs> NextInstanceStartup = args => { };
    public event Action<bool> ToolbarSafeModeChanged = _ => { };
    public event Action<ILocation> LocationSet = _ => { };

    /// <summary>
    /// Subscribers receive a RegisterAsyncOperation callback and use it to enlist asynchronous
    /// work, which the raising method then awaits.
    /// </summary>
    public event Action<RegisterAsyncOperation> SessionInvalidating = arg => { };
    public event Action<RegisterAsyncOperation> BackgroundSessionInvalidating = arg => { };
    public event Action<ISession, RegisterAsyncOperation> SessionInvalidated = (session, arg) => { };
    public event Action<ISession, RegisterAsyncOperation> BackgroundSessionInvalidated = (session, arg) => { };
    public event Action<RegisterAsyncOperation> ToolbarShuttingDown = arg => { };
    public event Action<RegisterAsyncOperation> ToolbarShutdown = arg => { };
    public event Action<FailedToStartEventArgs> ToolbarFailedToStart = args => { };

    public IToolbarContext Context => this;

    public void UpdateConnectedLocationName(string connectedLocationName, ConnectedLocationUpdateSource source = ConnectedLocationUpdateSource.GenericModelUpdate)
    {
      using (_writeLock.GetWriteLock())
      {
        // A new ConnectedLocation is created, and the change logged, only when there is none yet
        // or the name differs; repeating the same name keeps the existing instance.
        if (_connectedLocation == null || !_connectedLocation.Name.Equals(connectedLocationName))
        {
          _connectedLocation = new ConnectedLocation(connectedLocationName);
          Log.Info($"Connection changed to: {_connectedLocation.Name}, calculated region: {_connectedLocation.Region}, update source: {source}");
        }
      }
    }

    /// <summary>
    /// The check and the set share one write lock, so among several concurrent callers only the
    /// first gets true.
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
      ToolbarShuttingDown(task =>
      {
        // Each enlisted operation goes through ScheduleOnThreadPool and LogAndIgnoreExceptions, so
        // a failing handler is logged rather than failing the whole shutting-down phase.
        shuttingDownTasks.Add(task.ScheduleOnThreadPool().LogAndIgnoreExceptions(Log, "Exception while performing shutting down task"));
      });

      await TaskHelper.WhenAll(shuttingDownTasks.ToArray());
      Log.Debug("ShuttingDown operations completed");
    }

    public async Task OnToolbarShutdown()
    {
      var shutdownTasks = new List<Task>();
      Log.Debug("Raising Shutdown Event");
      ToolbarShutdown(task =>
      {
        // Unlike the shutting-down phase, enlisted operations here are started directly on the
        // raising thread and are not wrapped in exception logging.
        shutdownTasks.Add(task());
      });

      await TaskHelper.WhenAll(shutdownTasks.ToArray());
      Log.DebugFormat("Shutdown operations completed");
    }

    public async Task InvalidateSession(bool cutoff = false)
    {
      Log.Debug("Invalidating session");
      using (_writeLock.GetWriteLock())
      {
        // With no session there is nothing to invalidate, and no events are raised.
        if (_session == null)
        {
          return;
        }
        // Set before any handler runs, so AuthenticatedWithSaml reports false and
        // IsSessionInvalidating reports true through both phases; the finally block clears it on
        // every exit.
        _sessionInvalidating = true;
      }

      try
      {
        var invalidatingTasks = new List<Task>();
        Log.Debug("Raising SessionInvalidating event");
        SessionInvalidating(task =>
        {
          invalidatingTasks.Add(task());
        });

        Log.Debug("Awaiting SessionInvalidating event handlers");
        // Each handler task's exceptions are logged and ignored, so one failing handler does not
        // stop the session from being cleared.
        var invalidationTask = TaskHelper.WhenAll(invalidatingTasks.Select(x => x.LogAndIgnoreExceptions(Log, "Error in a session invalidating task")));
        if (cutoff)
        {
          // With cutoff, a wait longer than two minutes ends the phase with a logged failure, and
          // invalidation carries on.
          invalidationTask = invalidationTask.TimeoutAfter(_sessionInvalidationEventHandlingTimeout).LogAndIgnoreExceptions(Log, "Failed to complete all SessionInvalidating events");
        }

        await invalidationTask;

        Log.Debug("SessionInvalidating event handlers completed");

        ISession expiredSession;
        using (_writeLock.GetWriteLock())
        {
          // The session may have been cleared while the handlers ran, for example by
          // InvalidateBackgroundSession; the method then returns without raising
          // SessionInvalidated.
          if (_session == null)
          {
            return;
          }
          // The expired session is captured before the field is cleared, so SessionInvalidated
          // handlers still receive it.
          expiredSession = _session;
          _session = null;
          _isSessionInvalidated = true;
          _isAuthenticated = false;
        }

        var invalidatedTasks = new List<Task>();
        Log.Debug("Raising SessionInvalidated event");
        SessionInvalidated(expiredSession, task =>
        {
          invalidatedTasks.Add(task());
        });

        Log.Debug("Awaiting SessionInvalidated event handlers");
        var invalidatedTask = TaskHelper.WhenAll(invalidatedTasks.Select(x => x.LogAndIgnoreExceptions(Log, "Error in a session invalidated task")));
        if (cutoff)
        {
          invalidatedTask = invalidatedTask.TimeoutAfter(_sessionInvalidationEventHandlingTimeout).LogAndIgnoreExceptions(Log, "Failed to complete all SessionInvalidated events");
        }

        await invalidatedTask;
        Log.Debug("SessionInvalidated event handlers completed");
      }
      finally
      {
        using (_writeLock.GetWriteLock())
        {
          _sessionInvalidating = false;
        }
      }

      Log.Info("Session invalidated");
    }

    /// <summary>
    /// Background variant: it clears the session but leaves IsAuthenticated, IsSessionInvalidated
    /// and IsSessionInvalidating unchanged. Its handler tasks are awaited without exception logging
    /// or timeout.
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
        expiredSession = _session;
      }

      var invalidatingTasks = new List<Task>();
      Log.Debug("Raising BackgroundSessionInvalidating event");
      BackgroundSessionInvalidating(task =>
      {
        invalidatingTasks.Add(task());
      });

      Log.Debug("Awating BackgroundSessionInvalidating event handlers");
      await TaskHelper.WhenAll(invalidatingTasks.ToArray());
      Log.Debug("BackgroundSessionInvalidating event handlers completed");

      using (_writeLock.GetWriteLock())
      {
        _session = null;
      }

      var invalidatedTasks = new List<Task>();
      Log.Debug("Raising BackgroundSessionInvalidated event");
      BackgroundSessionInvalidated(expiredSession, task =>
      {
        invalidatedTasks.Add(task());
      });

      Log.Debug("Awating BackgroundSessionInvalidated event handlers");
      await TaskHelper.WhenAll(invalidatedTasks.ToArray());
      Log.Info("Background session invalidated");
    }

    public void LoggedIn(ISession session)
    {
      Log.Debug("Applying new session");
      using (_writeLock.GetWriteLock())
      {
        // ??= keeps the user name of the first login, so later logins as another user do not
        // change it.
        _userNameAfterFirstAuthentication ??= session.UserLogin;
        _session = session;
        _isSessionInvalidated = false;
        _isAuthenticated = true;
      }

      Log.Debug("Raising Authenticated event");
      Authenticated(session);
      Log.Info("New session applied");
    }

    /// <summary>
    /// Replaces the session without touching the authentication flags or the first-login user name.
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

    public void UpdateLocalConfiguration(ILocalConfiguration localConfiguration)
    {
      // Written without the write lock; the field is volatile, so readers see the new reference.
      _configuration = localConfiguration;
    }

    public void UpdateLocation(ILocation location)
    {
      // A null location is rejected before any state changes or events are raised.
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

    private void SetToolbarSafeMode(bool isToolbarSafeModeOn)
    {
      using (_writeLock.GetWriteLock())
      {
        _isToolbarSafeModeOn = isToolbarSafeModeOn;
      }

      // Raised even when the value did not change, so handlers can receive repeated notifications
      // of the same state.
      ToolbarSafeModeChanged(isToolbarSafeModeOn);
    }

    public void OnToolbarStarted()
    {
      // The flag is set before the task completes, so code resumed from WaitTillToolbarStarted
      // already sees ToolbarHasStarted as true.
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

    /// <summary>
    /// Completes on the first OnToolbarStarted call and not before; awaiting it after that returns
    /// at once.
    /// </summary>
    public Task WaitTillToolbarStarted => _waitTillToolbarStartedTaskCompletionSource.Task;
  }
}
