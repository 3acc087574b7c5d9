/*
 * Reads the two auto-save intervals from the layout manager and wraps them in a preferences object
 * whose setters turn non-positive values into null.
 */
using System.Threading.Tasks;

using BrariVan.Toolbar.Foundation.Model.LayoutService;



namespace BrariVan.Toolbar.Foundation.Model.AppLaunch.DesktopShell
{
    internal sealed class DesktopShellLayoutPreferencesProvider : IDesktopShellLayoutPreferencesProvider
    {
        private const string AutoSaveIntervalPreferencesKey = "AutoSaveIntervalSec";
        private const string AutoSaveOnChangeIntervalPreferencesKey = "AutoSaveOnChangeIntervalSec";


        private readonly ILayoutManager _layoutManager;

        public DesktopShellLayoutPreferencesProvider (ILayoutManager layoutManager)
        {
            _layoutManager = layoutManager;
        }

        public async Task<DesktopShellLayoutPreferences> GetPreferences ()
        {
            int? interval = await _layoutManager.GetValueAsync<int?>(AutoSaveIntervalPreferencesKey, null).ConfigureAwait(false);
            int? onChangeInterval = await _layoutManager.GetValueAsync<int?>(AutoSaveOnChangeIntervalPreferencesKey, null).ConfigureAwait(false);

            // The initializer runs after the constructor, so whatever the layout manager returned,
            // including null, replaces the 30 and 300 second defaults instead of falling back to
            // them.
            return new DesktopShellLayoutPreferences
            {
                AutoSaveIntervalSec = interval,
                AutoSaveOnChangeIntervalSec = onChangeInterval
            };
        }
    }
}
