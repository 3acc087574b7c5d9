/*
 * Declares the shared contract through which components read the toolbar's current location,
 * session, configuration and lifecycle flags, and subscribe to its authentication, session
 * invalidation, startup, shutdown, safe-mode and location-change events.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.AutoUpdateService;

namespace BrariVan.Toolbar.Foundation
{
    public interface IToolbarContext
    {
        bool IsNgLiteInstance { get; }

        /// <summary>
        /// Nullable, so callers must handle a null value as well as each LoginType.
        /// </summary>
        LoginType? ParentLoginType { get; }

        ILocalConfiguration Configuration { get; }

        ILocation Location { get; }

        ISession Session { get; }

        string UserNameAfterFirstAuthentication { get; }

        IConnectedLocation ConnectedLocation { get; }

        bool IsShuttingDown { get; }

        bool IsSessionInvalidated { get; }

        bool IsToolbarSafeModeOn { get; }

        bool IsAuthenticated { get; }

        bool AuthenticatedWithSaml { get; }

        bool IsSessionInvalidating { get; }

        bool ToolbarHasStarted { get; }

        bool DisableAuthFallback { get; }

        Guid ToolbarSessionId { get; }

        IToolbarComponentManifestDto CurrentManifest { get; }

        /// <summary>
        /// Being a Task rather than only an event, it can still be awaited by a caller that arrives
        /// after startup, because a completed task lets its awaiters continue at once.
        /// </summary>
        Task WaitTillToolbarStarted { get; }

        event Action<ISession> Authenticated;

        event Action<ISession> AuthenticatedInBackground;

        /// <summary>
        /// Invalidation and shutdown handlers receive a RegisterAsyncOperation value rather than
        /// only a notification.
        /// </summary>
        event Action<RegisterAsyncOperation> SessionInvalidating;

        event Action<RegisterAsyncOperation> BackgroundSessionInvalidating;

        event Action<ISession, RegisterAsyncOperation> SessionInvalidated;

        event Action<ISession, RegisterAsyncOperation> BackgroundSessionInvalidated;

        event Action ToolbarStarted;

        event Action<NextInstanceStartupEventArgs> NextInstanceStartup;

        event Action<RegisterAsyncOperation> ToolbarShuttingDown;

        event Action<RegisterAsyncOperation> ToolbarShutdown;

        event Action<FailedToStartEventArgs> ToolbarFailedToStart;

        event Action<bool> ToolbarSafeModeChanged;

        event Action<ILocation> LocationSet;
    }
}
