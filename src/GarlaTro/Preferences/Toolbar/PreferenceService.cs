/*
 * Sends string preference loads and saves as built request messages through the Toolbar1 channel
 * of an injected preferences client. A load maps the reply to its Data string on the supplied
 * background scheduler, while a save returns the client's task as is. Beyond the two constructor
 * arguments, no state is kept between calls.
 */
using System.Threading.Tasks;
using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Synapse.Client;
using BrariVan.Toolbar;
using GarlaTro.Preferences.Contracts;

namespace GarlaTro.Preferences.Toolbar
{
	internal sealed class PreferenceService : IPreferenceService
	{
		private readonly IPreferencesService1Client _messagingManager;
		private readonly TaskScheduler              _backgroundTaskScheduler;

		public PreferenceService(IPreferencesService1Client messagingManager, TaskScheduler backgroundTaskScheduler)
		{
			Guard.ArgumentIsNotNull(messagingManager, nameof(messagingManager));

			_messagingManager = messagingManager;
			_backgroundTaskScheduler = backgroundTaskScheduler;
		}

		public Task<string> LoadPreferenceAsync(string key)
		{
			Guard.ArgumentIsNotNull(key, nameof(key));

			var loadPreferenceRequestMessage = LoadPreferencesRequestMessage1.NewBuilder()
				                                                             .SetKey(key)
				                                                             .Build();

			// The continuation reads task.Result.Data, so the returned task yields only the
			// reply's Data string; reading Result of a faulted request rethrows that request's
			// exception inside the continuation.
			return _messagingManager.Toolbar1
			                        .LoadFromPreferences1(loadPreferenceRequestMessage)
			                        .ContinueSynchronouslyWith(task => task.Result.Data, _backgroundTaskScheduler);
		}

		public Task SavePreferenceAsync(string key, string data)
		{
			Guard.ArgumentIsNotNull(key, nameof(key));
			// Both key and data must be non-null before any message is built, so a bad argument
			// throws here rather than inside the client.
			Guard.ArgumentIsNotNull(data, nameof(data));

			var savePreferenceRequestMessage = SavePreferencesRequestMessage1.NewBuilder()
				                                                             .SetData(data)
				                                                             .SetKey(key)
				                                                             .Build();

			// With no continuation, the caller receives the client's own task, and its completion
			// is not moved to the background scheduler.
			return _messagingManager.Toolbar1.SaveToPreferences1(savePreferenceRequestMessage);
		}
	}
}
