namespace BrariVan.Synapse.WebBrowser.Internal
{
    /// <summary>
    /// Startup entry point and the source of the metadata XML.
    /// </summary>
    internal interface ISynapseJsMessagingFacade
    {
        void Initialize();
        string GetMetadataXml();
    }

}
