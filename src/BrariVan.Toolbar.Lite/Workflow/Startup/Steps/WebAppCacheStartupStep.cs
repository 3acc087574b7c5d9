/*
 * Startup step that fills two web app caches in sequence, the style cache and then the SAML cookie
 * domain cache, while reporting LoadingPreferences progress. Any exception is logged and
 * swallowed, so a cache failure never stops the startup workflow.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.ToolbarContext;
using BrariVan.Toolbar.Foundation.UI.Dialogs;

namespace BrariVan.Toolbar.Lite.Workflow.Startup.Steps;

/// <summary>
/// Hydrates web app preference caches on the Lite startup path so prelaunch does not block on first-use network.
/// </summary>
internal sealed class WebAppCacheStartupStep : IStartUpStep
{
    private static readonly ILog Log = LogManager.GetLogger<WebAppCacheStartupStep>();

    /// <summary>
    /// Both caches are injected and only initialized here.
    /// </summary>
    private readonly IWebAppStyleCache _webAppStyleCache;
    private readonly IWebAppSamlCookieDomainsFromPreferencesCache _samlCookieDomainsCache;

    public WebAppCacheStartupStep(IWebAppStyleCache webAppStyleCache, IWebAppSamlCookieDomainsFromPreferencesCache samlCookieDomainsCache)
    {
        _webAppStyleCache = webAppStyleCache;
        _samlCookieDomainsCache = samlCookieDomainsCache;
    }

    public string Description => "Loads web application cache settings";

    /// <summary>
    /// Shown as progress while the step runs.
    /// </summary>
    public IProgressStatus Report => ProgressStatus.LoadingPreferences;

    /// <summary>
    /// Neither context argument is used; the step depends only on the injected caches.
    /// </summary>
    public async Task Perform(ToolbarContext toolbarContext, IWindowContext windowContext)
    {
        try
        {
            Log.InfoFormat("Loading web application caches...");

            await _webAppStyleCache.InitializeAsync();
            // Runs only if the style cache initialized without throwing.
            await _samlCookieDomainsCache.InitializeAsync();

            Log.InfoFormat("Loading web application caches completed");
        }
        catch (Exception ex)
        {
            // Not rethrown, so startup continues with the caches possibly uninitialized.
            Log.ErrorFormat("Exception during loading web application caches", ex);
        }
    }
}
