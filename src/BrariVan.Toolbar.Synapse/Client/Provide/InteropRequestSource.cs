namespace BrariVan.Toolbar.Synapse.Client.Provide
{

    /// <summary>
    /// Defines the types of accepted interop requests.
    /// </summary>
    public enum InteropRequestSource
    {

        /// <summary>
        /// Plexus
        /// </summary>
        Plexus,

        /// <summary>
        /// ToolbarPlexusApi
        /// </summary>
        ToolbarPlexusApi,

        /// <summary>
        /// Synapse
        /// </summary>
        Synapse
    }
}
