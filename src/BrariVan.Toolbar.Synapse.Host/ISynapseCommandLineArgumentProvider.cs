/*
 * Read-only view of the endpoint, broker, multi-machine flag, version and metadata directory
 * arguments.
 */
namespace BrariVan.Toolbar.Synapse.Host
{
    interface ISynapseCommandLineArgumentProvider
    {
        string SynapseEndpoint { get; }
        string BrokerId { get; }
        bool EnableMultiMachineInterop { get; }
        string ToolbarVersion { get; }
        string MetadataDirectory { get; }
    }
}
