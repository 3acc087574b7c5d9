/*
 * Immutable Synapse settings whose defaults are applied in the constructor. A missing metadata
 * directory forces Synapse off, a blank endpoint is replaced with a unique generated name, and a
 * non-positive timeout becomes five minutes.
 */
namespace BrariVan.Toolbar.Foundation.Model.Synapse
{
    using System;
    using global::Common.Logging;

    public class SynapseSettings : ISynapseSettings
    {
        /// <summary>
        /// 5 * 60 * 1000 = 300000 milliseconds, used whenever the supplied timeout is zero or
        /// negative.
        /// </summary>
        private const int DefaultActionTimeout = 5 * 60 * 1000;
        private static readonly ILog Log = LogManager.GetLogger<SynapseSettings>();

        public SynapseSettings(
            bool enableSynapse,
            bool useEventSource,
            string synapseEndpoint,
            int actionTimeoutMs,
            string metadataDirectory)
        {
            // Only null or empty counts as missing here; a whitespace-only directory keeps Synapse
            // enabled.
            if (string.IsNullOrEmpty(metadataDirectory))
            {
                Log.WarnFormat("Disabling Synapse because metadata directory is not specified");
                enableSynapse = false;
            }

            EnableSynapse = enableSynapse;
            UseEventSource = useEventSource;
            // Each instance built with a blank endpoint gets its own name of the form "Synapse-"
            // followed by a new GUID, so two such instances never share an endpoint.
            SynapseEndpoint = string.IsNullOrWhiteSpace(synapseEndpoint) ? $"Synapse-{Guid.NewGuid()}" : synapseEndpoint;
            SynapseMetadataDirectory = metadataDirectory;
            SynapseActionTimeoutMs = actionTimeoutMs <= 0 ? DefaultActionTimeout : actionTimeoutMs;
        }

        public bool EnableSynapse { get; private set; }

        public bool UseEventSource { get; private set; }

        public string SynapseEndpoint { get; private set; }

        public string SynapseMetadataDirectory { get; private set; }

        public int SynapseActionTimeoutMs { get; private set; }
    }
}
