/*
 * Lets Synapse apps read and write string values in the user preferences manager by key, and
 * forwards the manager's change event. Keys must be non-blank for both reading and writing. Loads
 * run on the thread pool and turn a missing value into an empty string.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Model.PreferencesService;
using BrariVan.Toolbar.Foundation.Preferences;
using BrariVan.Toolbar.WebBrowsers.Contracts;

namespace BrariVan.Toolbar.Foundation.Model.Synapse.ServiceProviders
{
    [ManualRegistration]
    internal sealed class UserPreferencesServiceProvider : IUserPreferencesServiceProvider
    {
        private static readonly ILog Log = LogManager.GetLogger<UserPreferencesServiceProvider>();
        private readonly IPreferencesManager _preferencesManager;

        public UserPreferencesServiceProvider(IPreferencesManager preferencesManager)
        {
            _preferencesManager = preferencesManager;
        }

        public async Task<string> LoadFromPreferences(string key)
        {
            Argument.Require(!string.IsNullOrWhiteSpace(key), nameof(key), "Key could not be empty");

            Log.DebugFormat("Loading from user preferences by key {0}", key);

            try
            {
                // A null from Get becomes string.Empty, so a missing key reads as an empty string
                // and the log shows 0 characters.
                var data = await TaskHelper.RunOnThreadPool(() => _preferencesManager.Get(key)) ?? string.Empty;
                Log.DebugFormat("Loaded from user preferences by key {0} data ({2} characters):\n{1}", key, StringHelper.TruncateLongString(data, 50), data.Length);
                return data;
            }
            catch (AggregateException ex)
            {
                // Nested AggregateExceptions are flattened and each inner error is logged before
                // the first is rethrown.
                var flatten = ex.Flatten();
                Log.WarnFormat("{0} exceptions happened during invocation of Load Preferences method",
                    flatten.InnerExceptions.Count);
                foreach (var innerException in flatten.InnerExceptions)
                {
                    Log.Warn("Exception: ", innerException);
                }

                throw flatten.InnerExceptions.First();
            }
        }

        public async Task SaveToPreferences(string key, string data)
        {
            Argument.Require(!string.IsNullOrWhiteSpace(key), nameof(key), "Key could not be empty");

            // Null data is allowed; its length counts as 0 for logging, and null is passed to Set
            // unchanged.
            var length = data?.Length ?? 0;
            Log.DebugFormat("Saving to user preferences by key {0} data ({2} characters):\n{1}", key, StringHelper.TruncateLongString(data, 50), length);
            // raiseEventOnChange is true, so the change is reported through the manager's event
            // that PreferenceUpdated exposes.
            await _preferencesManager.Set(key, data, raiseEventOnChange: true);
            Log.DebugFormat("Saved to user preferences {1} characters by key {0}", key, length);
        }

        /// <summary>
        /// Add and remove go straight to the manager's event, so this class keeps no handler list
        /// of its own.
        /// </summary>
        public event Action<PreferenceUpdateDto> PreferenceUpdated
        {
            add => _preferencesManager.PreferenceUpdated += value;
            remove => _preferencesManager.PreferenceUpdated -= value;
        }
    }
}
