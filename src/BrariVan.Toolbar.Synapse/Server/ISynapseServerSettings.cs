namespace BrariVan.Toolbar.Synapse.Server
{
    /// <summary>
    /// Settings for a Synapse Server
    /// </summary>
    public interface ISynapseServerSettings
    {
        /// <summary>
        /// Gets the executable file path of the synapse host.
        /// </summary>
        /// <value>
        /// The executable.
        /// </value>
        string Executable { get; }

        /// <summary>
        /// Gets the endpoint that the synapse host will communicate with.
        /// </summary>
        /// <value>
        /// The endpoint.
        /// </value>
        string Endpoint { get; }

        /// <summary>
        /// Gets the metadata directory.
        /// </summary>
        /// <value>
        /// The metadata directory.
        /// </value>
        string MetadataDirectory { get; }

        /// <summary>
        /// Gets the action timeout.
        /// </summary>
        /// <value>
        /// The action timeout.
        /// </value>
        int ActionTimeoutMs { get; }

        /// <summary>
        /// Gets the toolbar version.
        /// </summary>
        /// <value>
        /// The toolbar version.
        /// </value>
        string ToolbarVersion { get; }

        /// <summary>
        /// Gets a value indicating whether multi machine interop is enabled
        /// </summary>
        bool IsMultiMachineInteropEnabled { get; }
    }
}
