/*
 * Reads the auto-update settings from the preferences store under one fixed key, handing the store
 * a freshly built default instance to fall back on.
 */
using System.Threading.Tasks;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;

namespace BrariVan.Toolbar.Foundation.Model.Update
{
	internal sealed class AutoUpdatePreferencesProvider : IAutoUpdatePreferencesProvider
	{
		private const string AutoUpdatePreferencesKey = "Toolbar/AutoUpdate";
		private readonly IPreferencesManager _preferenceManager;

		public AutoUpdatePreferencesProvider(IPreferencesManager preferenceManager)
		{
			_preferenceManager = preferenceManager;
		}

		public async Task<AutoUpdatePreferences> GetAutoUpdatePreferences()
		{
			// ConfigureAwait(false) lets the continuation run off the caller's synchronization
			// context.
			return await _preferenceManager.GetValueAsync(AutoUpdatePreferencesKey, new AutoUpdatePreferences())
				.ConfigureAwait(false);
		}
	}
}
