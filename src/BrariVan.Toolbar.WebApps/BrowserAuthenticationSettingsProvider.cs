/*
 * Reads the cookie-authentication feature flag at most once per instance, logs the result and
 * gives every caller that same answer. The lookup is held in a lazily created task that all
 * callers await, and the descriptor passed to IsCookieAuthenticationEnabled does not affect the
 * answer.
 */
using System;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts.AppLaunch.Web;
using BrariVan.Toolbar.DataAccess.FeatureFlags;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.Authentication;

namespace BrariVan.Toolbar.WebApps
{
    [ManualRegistration]
    internal class BrowserAuthenticationSettingsProvider : IBrowserAuthenticationSettingsProvider
    {
        private readonly IFeatureFlagManager _featureFlagManager;
        private readonly Lazy<Task<bool>> _isCookieAuthenticationEnabled;

        public BrowserAuthenticationSettingsProvider(IFeatureFlagManager featureFlagManager)
        {
            _featureFlagManager = featureFlagManager;
            // Lazy<T> in its default thread-safety mode runs the factory only once, even when the
            // first calls arrive concurrently, so all callers share one flag lookup.
            _isCookieAuthenticationEnabled = new Lazy<Task<bool>>(GetIsCookieAuthenticationEnabled);
        }

        public async Task<bool> IsCookieAuthenticationEnabled(BrowserEngineDescriptor browserEngineDescriptor)
        {
            return await _isCookieAuthenticationEnabled.Value;
        }

        private async Task<bool> GetIsCookieAuthenticationEnabled()
        {
            var isCookieAuthenticationEnabled = await _featureFlagManager.GetFlagValueAsync("toolbar.enable_cookie_authentication", true);

            Log.Info("Cookie authentication " + (isCookieAuthenticationEnabled ? "enabled" : "disabled"));

            return isCookieAuthenticationEnabled;
        }

        private static readonly ILog Log = LogManager.GetLogger<BrowserAuthenticationSettingsProvider>();
    }
}
