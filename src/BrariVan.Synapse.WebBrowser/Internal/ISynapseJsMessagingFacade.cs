/*
 * Contract with an initialize call and a call that returns metadata as an XML string.
 */
namespace BrariVan.Synapse.WebBrowser.Internal
{
	interface ISynapseJsMessagingFacade
	{
		void Initialize();

		string GetMetadataXml();
	}
}
