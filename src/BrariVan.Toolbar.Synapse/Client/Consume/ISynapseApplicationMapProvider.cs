using System;

namespace BrariVan.Toolbar.Synapse.Client.Consume
{
    /// <summary>
    /// Exposes all available Synapse components and the application keys registered for them.
    /// </summary>
    public interface ISynapseApplicationMapProvider
    {
        /// <summary>
        /// Gets the application map updates.
        /// </summary>
        /// <value>
        /// The application map updates.
        /// </value>
        IObservable<ISynapseApplicationMap> ApplicationMapUpdates { get; }
    }
}
