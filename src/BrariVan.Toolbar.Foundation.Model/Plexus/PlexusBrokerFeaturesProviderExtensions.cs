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
			// True when the features provider turned WSS on.
			return (provider.Features).HasFlag(BrokerFeatures.Wss);
		}
	}
}
