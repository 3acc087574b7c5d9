/*
 * Read-only Synapse settings: two boolean switches, an endpoint, a metadata directory and an
 * action timeout in milliseconds.
 */
namespace BrariVan.Toolbar.Foundation.Model.Synapse
{
    public interface ISynapseSettings
    {
        bool EnableSynapse { get; }

        bool UseEventSource { get; }

        string SynapseEndpoint { get; }

        string SynapseMetadataDirectory { get; }

        int SynapseActionTimeoutMs { get; }
    }
}
