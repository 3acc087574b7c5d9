using Plexus;

namespace BrariVan.Toolbar.Foundation.Model.Plexus
{
	public static class PlexusBrokerFeaturesProviderExtensions
	{
		/// <summary>
		/// Indicates whether WSS should be in use for clients connecting to the broker
		/// </summary>
		public static bool UseWSS(
			this IPlexusBrokerFeaturesProvider provider)
		{
			// True only when the broker reports the ExternalWssEnabled flag.
			return (provider.Features).HasFlag(BrokerFeatures.ExternalWssEnabled);
		}
	}
}
