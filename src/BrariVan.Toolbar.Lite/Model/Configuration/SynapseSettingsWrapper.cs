/*
 * Exposes Synapse settings that may be supplied later through SetSettings. Until then every
 * property returns a fallback: false, null, or a 3000 ms timeout.
 */
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.Synapse;

namespace BrariVan.Toolbar.Lite.Model.Configuration
{
	internal class SynapseSettingsWrapper : ISynapseSettingsWrapper, ISynapseSettings
	{
		public bool EnableSynapse => _settings != null && _settings.EnableSynapse;
		private ISynapseSettings _settings;

		public void SetSettings(ISynapseSettings settings)
		{
			Argument.RequireNotNull(settings, nameof(settings));
			// A later call replaces the earlier settings.
			_settings = settings;
		}

		public bool UseEventSource => _settings != null && _settings.UseEventSource; 
		public string SynapseEndpoint => _settings?.SynapseEndpoint;
		public string SynapseMetadataDirectory => _settings?.SynapseMetadataDirectory;
		/// <summary>
		/// When settings are present, their own timeout is used even if it is zero. 3000 applies
		/// only while no settings are set.
		/// </summary>
		public int SynapseActionTimeoutMs => _settings?.SynapseActionTimeoutMs ?? 3000;
	}
}
