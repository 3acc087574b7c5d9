/*
 * Opens password and security pages, either in the default browser using URIs from the current
 * environment or through the integrated app launcher. Each public method reports the outcome as a
 * boolean instead of throwing. Browser openings succeed unless OpenUrlAsync throws, and integrated
 * launches succeed when no error code comes back.
 */
using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.DataAccess.Analytic;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.IntegratedApps;
using BrariVan.Toolbar.Foundation.Model.DefaultBrowser;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.UI.Services.PasswordServices
{
    public class PasswordService : IPasswordService
    {
        private static readonly ILog Log = LogManager.GetLogger<PasswordService>();
        private readonly Func<IDefaultBrowserService> _defaultBrowserServiceFactory;
        private readonly Func<IIntegratedAppLaunchService> _integratedAppLauncherFactory;
        private readonly IToolbarContext _toolbarContext;

        public PasswordService(Func<IDefaultBrowserService> defaultBrowserServiceFactory, 
                               Func<IIntegratedAppLaunchService> integratedAppLauncherFactory,
                               IToolbarContext toolbarContext)
        {
            _defaultBrowserServiceFactory = defaultBrowserServiceFactory;
            _toolbarContext = toolbarContext;
            _integratedAppLauncherFactory = integratedAppLauncherFactory;
        }

        public Task<bool> TryOpenResetPasswordSite()
        {
            // The URI is read from the toolbar context's location environment at call time, so it
            // follows whichever environment is current.
            return OpenNativeBrowser(_toolbarContext.Location.Environment.ResetPasswordUri.ToString());
        }

        public async Task<bool> TryOpenSetSecurityQuestionSite()
        {
            // ConfigureAwait(false) lets the continuation run off the caller's context, which is
            // fine because the null check that follows touches no UI.
            var errorCode = await _integratedAppLauncherFactory().LaunchChangeSecurityQuestions(LaunchReferrer.Toolbar).ConfigureAwait(false);
            // A null error code means the launch succeeded; any non-null code maps to false.
            return errorCode == null;
        }

        public async Task<bool> TryOpenChangePasswordSite()
        {
            var errorCode = await _integratedAppLauncherFactory().LaunchChangePassword(LaunchReferrer.Toolbar).ConfigureAwait(false);
            return errorCode == null;
        }

        public Task<bool> TryOpenChangeExpiredPasswordSiteInDefaultBrowser()
        {
            return OpenNativeBrowser(_toolbarContext.Location.Environment.ChangeExpiredPasswordUri.ToString());
        }

        public Task<bool> TryOpenSecurityAwarenessLinkInDefaultBrowser()
        {
            return OpenNativeBrowser(_toolbarContext.Location.Environment.SecurityAwarenessUri.ToString());
        }

        private async Task<bool> OpenNativeBrowser(string url)
        {
            try
            {
                await _defaultBrowserServiceFactory().OpenUrlAsync(url).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The exception is logged together with the URL and then swallowed, so callers
                // only see false.
                Log.ErrorFormat("An error occurred while opening link {0} in default browser.", ex, url);
                return false;
            }
            return true;
        }
    }
}
