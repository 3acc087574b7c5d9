/*
 * Thin entry point that logs each call and forwards Initialize and GetMetadataXml to the matching
 * handlers on the shared bridge, returning the bridge's XML unchanged.
 */
using Common.Logging;

namespace BrariVan.Synapse.WebBrowser.Internal
{
	sealed class SynapseJsMessagingFacade : ISynapseJsMessagingFacade
	{
		private static readonly ILog Log = LogManager.GetLogger(typeof(SynapseJsMessagingFacade));

		private readonly SynapseJsBridge _bridge;

		public SynapseJsMessagingFacade(SynapseJsBridge bridge)
		{
			_bridge = bridge;
		}

		public void Initialize()
		{
			Log.Info($"Handling {nameof(Initialize)}()");
			_bridge.OnSynapseInitialize();
		}

		public string GetMetadataXml()
		{
			Log.Info($"Handling {nameof(GetMetadataXml)}()");
			return _bridge.OnSynapseGetMetadataXml();
		}
	}
}
