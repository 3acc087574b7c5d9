using BrariVan.Synapse.WebBrowser.Transport;
using System;

namespace BrariVan.Synapse.WebBrowser.Transport.EventSource
{
    /// <summary>
    /// Pairs a bridge with its inbox; disposing the session disposes only the bridge and leaves the
    /// inbox to its owner.
    /// </summary>
    public sealed class EventSourceSession : IDisposable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EventSourceSession"/> class.
        /// </summary>
        /// <param name="bridge">The bridge.</param>
        /// <param name="transport">The transport.</param>
        public EventSourceSession(ISynapseJsBridge bridge, IMessageInbox transport)
        {
            Transport = transport;
            Bridge = bridge;
        }

        /// <summary>
        /// Gets the transport.
        /// </summary>
        /// <value>
        /// The transport.
        /// </value>
        public IMessageInbox Transport { get; }

        /// <summary>
        /// Gets the bridge.
        /// </summary>
        /// <value>
        /// The bridge.
        /// </value>
        public ISynapseJsBridge Bridge { get; }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Bridge.Dispose();
        }
    }
}
