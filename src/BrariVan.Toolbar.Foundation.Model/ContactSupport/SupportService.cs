/*
 * Opens support destinations for the user, mostly by handing fixed web addresses to
 * IDefaultBrowserService.OpenUrlAsync. The help centre is the exception: when the session is
 * SAML-authenticated it is launched as the AUTOBAHN_HELP app through ILaunchService. If that
 * launch throws, or the session is not SAML-authenticated, it falls back to a browser URL built
 * from the toolbar server address. That URL is computed once and cached in the static
 * HelpCenterUrl, so every instance in the process reuses the first value.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation.Model.DefaultBrowser;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.ContactSupport
{
    internal class SupportService : ISupportService
    {
        private static readonly ILog Log = LogManager.GetLogger<SupportService>();
        /// <summary>
        /// Shared, mutable cache for the help centre address; an empty or null value means it has
        /// not been computed yet, and other code in the assembly may preset it to override the
        /// server-derived address.
        /// </summary>
        internal static string HelpCenterUrl = string.Empty;

        internal const string SupportContactsUrl =
            "https://portal.example/microSite/html/contacts.html";

        private const string MyDeviceSelfServiceUrl =
            "http://devices.intranet.example/";

        private const string DbSupportPlusUrl =
            "http://supportplus.intranet.example/";

        private const string DbUnityWebSsoRequestUrl =
            "https://servicedesk.example/nav_to.do?uri=%2Fincident.do%3Fsys_id%3D-1%26sysparm_query%3Dactive%3Dtrue%26sysparm_stack%3Dincident_list.do%3Fsysparm_query%3Dactive%3Dtrue%5Eopened_by%3Djavascript:gs.getUserID()";

        /// <summary>
        /// A mailto URI with a percent-encoded subject and body, opened through the same
        /// OpenUrlAsync path as the web links.
        /// </summary>
        private const string WebssoSl1EmailUrl =
            "mailto:sso.support@list.example?subject=Please%20sync%20MY%20PROD%20profile%20to%20UAT&" +
            "body=Hi%20Websso%20SL1%2C%0D%0A%0D%0AI%20have%20opened%20a%20ticket%20in%20dbUnity%20to%20sync%20my%20account%20from%20PROD%20to%20UAT%3A%0D%0A%0D%0A%3CLink%20here%3E%0D%0A%0D%0A" +
            "Please%20action%20the%20ticket%20to%20enable%20my%20access%20to%20Autobahn%20in%20UAT.%0D%0A%0D%0AThanks%2C";

        private const string WebSsoSl1EmailBody =
            "Hi%20Websso%20SL1%2C%0D%0A%0D%0AI%20have%20opened%20a%20ticket%20in%20dbUnity%20to%20sync%20my%20account%20from%20PROD%20to%20UAT%3A%0D%0A%0D%0A%3CLink%20here%3E%0D%0A%0D%0A" +
            "Please%20action%20the%20ticket%20to%20enable%20my%20access%20to%20Autobahn%20in%20UAT.%0D%0A%0D%0AThanks%2C";

        private readonly IAppsCache _appsCache;
        private readonly ILaunchService _launchService;
        private readonly IToolbarContext _toolbarContext;
        private readonly IDefaultBrowserService _defaultBrowserService;

        public SupportService(IAppsCache appsCache, ILaunchService launchService, IToolbarContext toolbarContext, IDefaultBrowserService defaultBrowserService)
        {
            _appsCache = appsCache;
            _launchService = launchService;
            _toolbarContext = toolbarContext;
            _defaultBrowserService = defaultBrowserService;
        }

        public async Task OpenContactDetailsAsync()
        {
            Log.Info($"Opening contact details URL: {SupportContactsUrl}");
            await _defaultBrowserService.OpenUrlAsync(SupportContactsUrl).ConfigureAwait(false);
        }

        public async Task OpenMyDeviceSelfServiceAsync()
        {
            Log.Info($"Opening My Devices Self Service URL {MyDeviceSelfServiceUrl}");
            await _defaultBrowserService.OpenUrlAsync(MyDeviceSelfServiceUrl).ConfigureAwait(false);
        }

        public async Task OpenDbSupportPlusAsync()
        {
            Log.Info($"Opening DB Support Plus URL {DbSupportPlusUrl}");
            await _defaultBrowserService.OpenUrlAsync(DbSupportPlusUrl).ConfigureAwait(false);
        }

        /// <summary>
        /// Tries the app launch first and returns right after it succeeds. A launch failure is only
        /// logged as a warning, so the user still reaches the help content through the browser.
        /// </summary>
        public async Task OpenHelpCenterAsync()
        {
            try
            {
                if (_toolbarContext.AuthenticatedWithSaml)
                {
                    await _launchService.LaunchApp("AUTOBAHN_HELP", new LaunchParameters(LaunchReferrer.HelpCentre)).ConfigureAwait(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Cannot open HelpCenterApp app {0}", ex);
            }

            if (string.IsNullOrEmpty(HelpCenterUrl))
            {
                HelpCenterUrl = new Uri(_toolbarContext.Location.ToolbarServerUri,
                    "/appmarket/web/help-centre/AUTOBAHN-HELP-TILE~autobahn-user-guides/article").ToString();
            }

            Log.Info("Opening Help URL " + HelpCenterUrl + " in default browser");
            await _defaultBrowserService.OpenUrlAsync(HelpCenterUrl).ConfigureAwait(false);
        }

        public async Task OpenDbUnityWebSsoAsync()
        {
            await _defaultBrowserService.OpenUrlAsync(DbUnityWebSsoRequestUrl).ConfigureAwait(false);
        }

        public async Task OpenWebSsoSl1EmailAsync()
        {
            await _defaultBrowserService.OpenUrlAsync(WebssoSl1EmailUrl).ConfigureAwait(false);
        }
    }
}
