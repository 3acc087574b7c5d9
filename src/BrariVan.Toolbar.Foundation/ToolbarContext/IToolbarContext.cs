/*
 * Splits toolbar-wide state into a read side and a write side. IToolbarContext exposes the
 * session, location, configuration, lifecycle flags and events, while IToolbarContextWriter holds
 * the calls that change that state: logging in, invalidating sessions, updating location and
 * configuration, toggling safe mode and shutting down. Events for invalidation and shutdown hand
 * subscribers a RegisterAsyncOperation, and each foreground session event has a background
 * counterpart.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.Foundation.ToolbarContext
{
    public interface IToolbarContext
    {
        bool IsNgLiteInstance { get; }
        /// <summary>
        /// Null means there is no parent login type; SetParentLoginType also takes a nullable
        /// value.
        /// </summary>
        LoginType? ParentLoginType { get; }
        ILocalConfiguration Configuration { get; }
        ILocation Location { get; }
        ISession Session { get; }
        string UserNameAfterFirstAuthentication { get; }
        IConnectedLocation ConnectedLocation { get; }
        
        event Action<ISession> Authenticated;
        event Action<ISession> AuthenticatedInBackground;
        event Action<ISession> ComplementarySamlUpdated;
        /// <summary>
        /// The Invalidating events carry only a RegisterAsyncOperation, while the Invalidated
        /// events also pass the session.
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
        
        bool IsShuttingDown { get; }
        bool IsSessionInvalidated { get; }
        bool IsToolbarSafeModeOn { get; }
        bool IsAuthenticated { get; }
        bool AuthenticatedWithSaml { get; }
        bool IsSessionInvalidating { get; }
        bool ToolbarHasStarted { get; }
        bool DisableAuthFallback { get; }
        Guid ToolbarSessionId { get; }

        /// <summary>
        /// These three flags are the only settable members of the read side.
        /// </summary>
        bool IsWebSsoAvailable { get; set; }
        bool IsCidpAvailable { get; set; }
        bool IsCidpOnpremAvailable { get; set; }

        IToolbarComponentManifestDto CurrentManifest { get; }
        
        /// <summary>
        /// Task that is awaited for every subscriber in order to make sure initialisation steps are followed.
        /// </summary>
        Task WaitTillToolbarStarted { get; }
    }

    public interface IToolbarContextWriter
    {
        /// <summary>
        /// The source defaults to Unknown, because the enum's zero value is InitialConfiguration.
        /// </summary>
        void UpdateConnectedLocationName(string connectedLocationName, ConnectedLocationUpdateSource source = ConnectedLocationUpdateSource.Unknown);
        bool TryStartShutdown();
        Task OnToolbarShuttingDown();
        Task OnToolbarShutdown();
        Task InvalidateSession(bool cutoff = false);
        Task InvalidateBackgroundSession();

        void LoggedIn(ISession session);
        void LoggedInInBackground(ISession session);
        
        void UpdateSaml(ISession webSsoSaml);
        void UpdateLocalConfiguration(ILocalConfiguration localConfiguration);
        void UpdateLocation(ILocation location);
        void NotifyToolbarSafeModeOn();
        void OnNextInstanceStartup(NextInstanceStartupEventArgs args);

        void NotifyToolbarSafeModeOff();

        void SetCurrentManifest(IToolbarComponentManifestDto manifest);
        void SetParentLoginType(LoginType? parentLoginType);
    }

    /// <summary>
    /// InitialConfiguration is the zero value, so an unset field of this type reads as
    /// InitialConfiguration, not Unknown.
    /// </summary>
    public enum ConnectedLocationUpdateSource
    {
        InitialConfiguration,
        SyncWithSever,
        Unknown
    }
}
