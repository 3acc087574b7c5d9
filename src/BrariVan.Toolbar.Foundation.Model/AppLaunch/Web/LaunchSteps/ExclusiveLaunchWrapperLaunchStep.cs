/*
 * For web apps marked to launch exclusively and rendered with WebView2 or Internet Explorer,
 * replaces the launch URL with one obtained from the web app authentication service; other apps
 * pass through unchanged. The service call takes the current URL, the app key, the session timeout
 * and a CIDP flag read from the apps cache. Its answer is written back to the launch message.
 */
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.DataAccess.AuthenticationService;
using BrariVan.Toolbar.Foundation.Model.RunningApplication;
using BrariVan.Toolbar.Foundation.Configuration.AppLaunch.Web;
using BrariVan.Toolbar.Applications.Contracts.MyApps;

namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.Web.LaunchSteps;

internal class ExclusiveLaunchWrapperLaunchStep : IExclusiveLaunchWrapperLaunchStep
{
    private static readonly ILog Log = LogManager.GetLogger<ExclusiveLaunchWrapperLaunchStep>();

    private readonly IWebAppAuthenticationServiceClient _webAppAuthenticationServiceClient;
    private readonly IAppsCache _appsCache;

    public ExclusiveLaunchWrapperLaunchStep(
        IWebAppAuthenticationServiceClient webAppAuthenticationServiceClient,
        IAppsCache appsCache)
    {
        _webAppAuthenticationServiceClient = webAppAuthenticationServiceClient;
        _appsCache = appsCache;
    }

    public async Task<StepResult> Perform(
        ILaunchMessage launchMessage,
        IAppLaunchingState appLaunchingState,
        ISplashScreenProgressTracker progressTracker,
        CancellationToken cancellationToken)
    {
        var webAppLaunchDetails = (IWebAppLaunchMessage)launchMessage;
        var webAppDetails = webAppLaunchDetails.WebAppDetails;
        if (webAppDetails.LaunchExclusively)
        {
            // Exclusive apps on any other engine type are left untouched.
            if (webAppDetails.BrowserTechnology.Engine.Type == BrowserEngineType.WebView2
                || webAppDetails.BrowserTechnology.Engine.Type == BrowserEngineType.InternetExplorer)
            {
                // The flag is looked up before the service call because it is one of that call's
                // inputs.
                var cidpSupported = IsCidpSupported(webAppLaunchDetails.AppKey);
                // The cancellation token is passed to the service. An exception thrown by the call
                // propagates instead of producing a failure result.
                var newLocationUrl = await _webAppAuthenticationServiceClient.GetExclusiveLaunchUri(webAppLaunchDetails.LocationUrl, webAppLaunchDetails.AppKey, webAppDetails.SessionTimeout,
                    cidpSupported, cancellationToken);

                Log.Debug("Update location url to '" + newLocationUrl + "'");
                webAppLaunchDetails.LocationUrl = newLocationUrl;
            }
        }

        return StepResult.Successful();
    }

    /// <summary>
    /// Returns false when the key is null or the cache has no app for it; otherwise it returns the
    /// cached app's CidpSupported value.
    /// </summary>
    private bool IsCidpSupported(string appKey)
    {
        var cidpSupported = false;
        if (appKey != null)
        {
            cidpSupported = _appsCache.GetAppOrNull(appKey)?.CidpSupported ?? false;
        }

        return cidpSupported;
    }
}
