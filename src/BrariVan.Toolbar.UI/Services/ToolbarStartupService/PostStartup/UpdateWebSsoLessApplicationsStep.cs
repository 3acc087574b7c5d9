/*
 * Post-startup step that stores in the toolbar settings whether any cached application can be
 * browsed without web SSO.
 */
using System.Linq;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts.MyApps;
using BrariVan.Toolbar.Foundation.Settings;
using BrariVan.Toolbar.Foundation.UserSettings;

namespace BrariVan.Toolbar.UI.Services.ToolbarStartupService.PostStartup
{
    internal class UpdateWebSsoLessApplicationsStep : IPostStartupStep
    {
        private readonly IAppsCache _appsCache;
        private readonly ISettingsProvider _settingsProvider;

        public UpdateWebSsoLessApplicationsStep(ISettingsProvider settingsProvider, IAppsCache appsCache)
        {
            _settingsProvider = settingsProvider;
            _appsCache = appsCache;
        }

        public async Task Perform(StartupContext startupContext)
        {
            // Computed once before the update, so the callback only assigns; false when the cache
            // holds no apps.
            bool hasWebSsoLessApplications = _appsCache.AllApps.Any(app => app.IsBrowsable && app.CanRunWithoutWebSso);
            // The callback receives the current settings and returns the object to store, here the
            // same instance with one flag changed.
            await _settingsProvider.UpdateSettings<ToolbarSettings>(
                settings =>
                {
                    settings.HasWebSsoLessApplications = hasWebSsoLessApplications;
                    return settings;
                });
        }
    }
}
