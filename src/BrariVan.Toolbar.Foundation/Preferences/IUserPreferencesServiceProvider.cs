using System;
using System.Threading.Tasks;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.Foundation.Preferences
{
    /// <summary>
    /// Provides access to user preferences service.
    /// </summary>
    public interface IUserPreferencesServiceProvider
    {
        /// <summary>
        /// Loads user preferences from internal storage by key.
        /// </summary>
        Task<string> LoadFromPreferences(string key);

        /// <summary>
        /// Saves user preferences to internal storage by key.
        /// </summary>
        Task SaveToPreferences(string key, string data);

        /// <summary>
        /// Is called when a preferences was updated from other Bridges or Toolbars.
        /// </summary>
        event Action<PreferenceUpdateDto> PreferenceUpdated;
    }
}
