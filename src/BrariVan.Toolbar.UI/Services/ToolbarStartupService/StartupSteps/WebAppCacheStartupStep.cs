/*
 * Startup step that loads two web application caches in order, awaiting each: first the style
 * cache, then the SAML cookie domains cache built from preferences. Any exception is logged and
 * swallowed, so a failed load never fails this step. If the style cache throws, the cookie domains
 * cache is not loaded at all.
 */
using System.Threading.Tasks;

using BrariVan.Toolbar.Foundation.Model.AppLaunch.Magneto.Web;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;

using Common.Logging;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.StartupSteps
{
	internal sealed class WebAppCacheStartupStep : IStartupStep
	{
		private readonly IWebAppStyleCache _webAppStyleCache;
		private readonly IWebAppSamlCookieDomainsFromPreferencesCache _samlCookieDomainsCache;
		private static readonly ILog Log = LogManager.GetLogger<WebAppCacheStartupStep>();

		public WebAppCacheStartupStep(IWebAppStyleCache webAppStyleCache, IWebAppSamlCookieDomainsFromPreferencesCache samlCookieDomainsCache)
		{
			_webAppStyleCache = webAppStyleCache;
			_samlCookieDomainsCache = samlCookieDomainsCache;
		}

		public async Task Perform(StartupContext startupContext)
		{
			try
			{
				Log.InfoFormat("Loading web application caches...");
				await _webAppStyleCache.InitializeAsync();
				// Runs only after the style cache has loaded without an exception.
				await _samlCookieDomainsCache.InitializeAsync();
				Log.InfoFormat("Loading web application caches completed");
			}
			catch (System.Exception ex)
			{
				Log.ErrorFormat("Exception during loading web application caches", ex);
			}
		}

		public string Description => "Loads web application caches";
	}
}
