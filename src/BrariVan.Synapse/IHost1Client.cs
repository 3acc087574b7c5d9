using System;
using System.Threading.Tasks;
using BrariVan.Synapse.Client;
using BrariVan.Toolbar.Plexus;

namespace BrariVan.Synapse {
    /// <summary>
    /// Represents a client for the 'BrariVan.Synapse.Host.1' application.
    /// </summary>
    /// <remarks>
    /// This interface extends <see cref="IDisposable"/>; be sure to call <see cref="IDisposable.Dispose()"/> when you are done using it
    /// to ensure the underlying runtime is properly shut down.
    /// </remarks>
    [ApplicationAttribute("BrariVan.Synapse.Host.1")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Synapse.CodeGeneration.CSharp", "4.3.5.0")]
    [ImplementationAttribute(typeof(Host1Client))]
    public interface IHost1Client : BrariVan.Synapse.Client.ISynapseClient, System.IDisposable {
        /// <summary>
        /// Gets an <see cref="IToolbar1Proxy"/> that represents a proxy to the first running instance of the 'BrariVan.Toolbar.1' application that can be detected on the current fabric.
        /// </summary>
        IToolbar1Proxy Toolbar1 {
            get; 
        }

        /// <summary>
        /// Gets an <see cref="ISynapseBridge1Proxy"/> that represents a proxy to the first running instance of the 'BrariVan.Toolbar.Plexus.SynapseBridge.1' application that can be detected on the current fabric.
        /// </summary>
        BrariVan.Toolbar.Plexus.ISynapseBridge1Proxy SynapseBridge1 {
            get; 
        }

        /// <summary>
        /// Asynchronously discovers all running instances of the 'BrariVan.Toolbar.1' application on the current fabric.
        /// </summary>
        /// <returns>A <see cref="Task<IToolbar1Proxy>"/> that resolves to an array of instances of <see cref="IToolbar1Proxy"/> that represent proxy objects for all online instances of
        /// the 'BrariVan.Toolbar.1' application on the current fabric.</returns>
        Task<IToolbar1Proxy[]> DiscoverOnlineToolbar1Instances();

        /// <summary>
        /// Asynchronously discovers all running instances of the 'BrariVan.Toolbar.Plexus.SynapseBridge.1' application on the current fabric.
        /// </summary>
        /// <returns>A <see cref="Task<ISynapseBridge1Proxy>"/> that resolves to an array of instances of <see cref="ISynapseBridge1Proxy"/> that represent proxy objects for all online instances of
        /// the 'BrariVan.Toolbar.Plexus.SynapseBridge.1' application on the current fabric.</returns>
        Task<BrariVan.Toolbar.Plexus.ISynapseBridge1Proxy[]> DiscoverOnlineSynapseBridge1Instances();

        /// <summary>
        /// Creates a proxy to a known instance of the 'BrariVan.Toolbar.1' application.
        /// </summary>
        /// <param name="instanceId">The identifier of the instance for which to create the proxy.</param>
        /// <returns>An <see cref="IToolbar1Proxy"/> bound to the specified instance identifier.</returns>
        IToolbar1Proxy CreateToolbar1Proxy(int instanceId);

        /// <summary>
        /// Creates a proxy to a known instance of the 'BrariVan.Toolbar.Plexus.SynapseBridge.1' application.
        /// </summary>
        /// <param name="instanceId">The identifier of the instance for which to create the proxy.</param>
        /// <returns>An <see cref="ISynapseBridge1Proxy"/> bound to the specified instance identifier.</returns>
        BrariVan.Toolbar.Plexus.ISynapseBridge1Proxy CreateSynapseBridge1Proxy(int instanceId);
    }
}
