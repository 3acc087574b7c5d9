/*
 * Reads the network specification string from preferences on first request and keeps it in memory
 * for every later call.
 */
namespace BrariVan.Toolbar.Foundation.Model.AppLaunch
{
	using System;
	using System.Threading.Tasks;

	using BrariVan.Toolbar.Foundation.Model.PreferencesService;

	using global::Common.Logging;

	/// <summary>
	/// Provides network-specific configuration data
	/// </summary>
	[ManualRegistrationAttribute]
	public class NetworkSpecificProvider : INetworkSpecificProvider
	{
		private readonly IPreferencesManager _preferencesManager;

		private string _networkSpecific;

		public NetworkSpecificProvider(IPreferencesManager preferencesManager)
		{
			if (preferencesManager == null)
				throw new ArgumentNullException("preferencesManager");

			_preferencesManager = preferencesManager;
		}

		public async Task<string> GetNetworkSpecificSettings()
		{
			// The first call stores the preference value, or an empty string when none is set, so
			// later calls return the cached string without reading preferences again; an empty
			// string is non-null and is cached too.
			return _networkSpecific ?? (_networkSpecific = await _preferencesManager.GetValueAsync<string>("Toolbar/NetworkSpecification", string.Empty));
		}
	}
}
