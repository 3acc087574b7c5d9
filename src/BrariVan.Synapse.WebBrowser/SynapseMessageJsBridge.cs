/*
 * Bridge variant that talks through inbox and outbox transports instead of registering objects in
 * a JS context. It wires one serializer into a context factory, and a message processor ties the
 * transports to that factory.
 */
using System.Threading.Tasks;

using BrariVan.Synapse.Client;
using BrariVan.Synapse.WebBrowser.Internal.JsonSerialization;
using BrariVan.Synapse.WebBrowser.Transport;
using BrariVan.Synapse.WebBrowser.Transport.EventSource;

namespace BrariVan.Synapse.WebBrowser
{
    public sealed class SynapseMessageJsBridge : ISynapseJsBridge
    {
        private readonly MessageProcessor _processor;

        private readonly SynapseJsContextFactory _factory;

        public SynapseMessageJsBridge(ISynapseJsOptions options, IInboxTransport inbox, IOutboxTransport outbox)
        {
            IJsonSerializer serialiser = new SynapseJsonSerializer();
            _factory = new SynapseJsContextFactory(serialiser, options);
            // The processor receives the factory, so it must be disposed first, before the factory
            // it uses.
            _processor = new MessageProcessor(inbox, outbox, _factory);
        }

        public void Dispose()
        {
            _processor.Dispose();
            _factory.Dispose();
        }

        /// <summary>
        /// Nothing to set up; returns an already-completed task so callers can await it like the
        /// other bridge.
        /// </summary>
        public Task Initialize()
        {
            return ThreadingExtensions.TrueTask;
        }
    }
}
