/*
 * Defines an enum that tags where a connected-location name update came from, and an interface for
 * recording session, configuration, location, safe-mode, manifest, startup and shutdown changes.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.AutoUpdateService;
using BrariVan.Toolbar.Foundation.Configuration.Locations;
using BrariVan.Toolbar.Domain.Shared.WithProd.Login.Models;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.DataAccess
{
    /// <summary>
    /// Unknown is value 2, not the default: default(ConnectedLocationUpdateSource) is
    /// InitialConfiguration.
    /// </summary>
    public enum ConnectedLocationUpdateSource
    {
        InitialConfiguration,
        SyncWithSever,
        Unknown
    }

    public interface IToolbarContextWriter
    {
        /// <summary>
        /// Callers that omit source get Unknown, and because optional defaults are compiled into
        /// each call site, changing it here reaches callers only after they are rebuilt.
        /// </summary>
        void UpdateConnectedLocationName(string connectedLocationName, ConnectedLocationUpdateSource source = ConnectedLocationUpdateSource.Unknown);
        bool TryStartShutdown();
        Task OnToolbarShuttingDown();
        Task OnToolbarShutdown();
        Task InvalidateSession(bool cutoff = false);
        Task InvalidateBackgroundSession();
        void LoggedIn(ISession session);
        void LoggedInInBackground(ISession session);
        void UpdateLocalConfiguration(ILocalConfiguration localConfiguration);
        void UpdateLocation(ILocation location);
        void NotifyToolbarSafeModeOn();
        void OnNextInstanceStartup(NextInstanceStartupEventArgs args);
        void NotifyToolbarSafeModeOff();
        void SetCurrentManifest(IToolbarComponentManifestDto manifest);
        /// <summary>
        /// The parameter is nullable, so null is a valid argument distinct from every LoginType
        /// value.
        /// </summary>
        void SetParentLoginType(LoginType? parentLoginType);
    }
}
