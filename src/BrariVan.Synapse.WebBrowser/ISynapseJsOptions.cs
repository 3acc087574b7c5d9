using System;
using System.Threading.Tasks;

namespace BrariVan.Synapse.WebBrowser
{
    /// <summary>
    /// SynapseJsOptions provide a user with access to the
    /// synapse configuration that is used when trying to
    /// create a connection to the synapse network.
    /// </summary>
    public interface ISynapseJsOptions
    {
        /// <summary>
        /// Returns a connection string that can be used
        /// when trying to connect to the synapse network.
        /// </summary>
        string Endpoint { get; }

        /// <summary>
        /// Returns the location on the file system for the application
        /// to store it's cached metadata.
        /// </summary>
        string MetadataDirectory { get; }

        /// <summary>
        /// Returns the default timeout for a connection
        /// attempt to the synapse network.
        /// </summary>
        TimeSpan ConnectionTimeout { get; }

        /// <summary>
        /// Returns the default timeout for a single request
        /// to the synapse network.
        /// </summary>
        TimeSpan DefaultActionTimeout { get; }

        /// <summary>
        /// Provides a mechanism for getting a unique identifier
        /// for the application instance.
        /// </summary>
        Task<string> GetAppInstanceId();
    }
}
