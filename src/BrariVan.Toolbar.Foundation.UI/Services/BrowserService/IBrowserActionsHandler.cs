using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation.Native;
using System.Threading.Tasks;

namespace BrariVan.Toolbar.Foundation.UI.Services.BrowserService
{
    /// <summary>
    /// Handles calls that come from the embedded browser into the toolbar.
    /// </summary>
    internal interface IBrowserActionsHandler
    {
        /// <summary>
        /// Launches the app for specified app key
        /// All the errors are handled and reported to the user in the form of the
        /// error dialog
        /// </summary>
        /// <param name="appKey"></param>
        /// <param name="launchParameters"></param>
        /// <returns></returns>
        Task LaunchAppWithErrorHandling(string appKey, LaunchParameters? launchParameters);

        /// <summary>
        /// Api callback for the scenario where the user is looking for new apps to add to the toolbar (browse all apps)
        /// </summary>
        Task OpenAppMarketWithErrorHandling();

        /// <summary>
        /// Api callback after deleting an app (from Browse All)
        /// </summary>
        /// <param name="appKey"></param>
        void AppDeleted(string appKey);
        /// <summary>
        /// Called after an app is added to the toolbar.
        /// </summary>
        void AppAdded(string appKey);
        /// <summary>
        /// Called when the favorites change; apps holds them as one string.
        /// </summary>
        void FavoritesChanged(string apps);
        /// <summary>
        /// Called when the SAML data changes.
        /// </summary>
        Task SamlChanged(string saml);
        Task OnClientClicked(NativeWindowsMessage eventData);
        /// <summary>
        /// Returns the permissions granted to the given domain.
        /// </summary>
        Task<string[]> GetPermissions(string domain);
    }
}
