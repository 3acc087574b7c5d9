namespace BrariVan.Toolbar.WebBrowsers.Chromium.Renderer
{
    using System;

    /// <summary>
    /// Represents synapse settings with the time limit for a single synapse action.
    /// </summary>
    public class SynapseSettings
    {
        /// <summary>
        /// actionTimeout is in milliseconds; for example, 5000 becomes a 5 second limit.
        /// </summary>
        public SynapseSettings(string metadataDir, string endpoint, int actionTimeout)
        {
            MetadataDir = metadataDir;
            Endpoint = endpoint;
            ActionTimeout = TimeSpan.FromMilliseconds(actionTimeout);
        }

        /// <summary>
        /// The metadata directory comes before the endpoint here, the reverse of the factory
        /// constructor's order.
        /// </summary>
        public SynapseSettings(string metadataDir, string endpoint, TimeSpan actionTimeout)
        {
            MetadataDir = metadataDir;
            Endpoint = endpoint;
            ActionTimeout = actionTimeout;
        }

        public string MetadataDir { get; }

        public string Endpoint { get; }

        /// <summary>
        /// Returns the time limit for a single synapse action.
        /// </summary>
        public TimeSpan ActionTimeout { get; }
    }
}
