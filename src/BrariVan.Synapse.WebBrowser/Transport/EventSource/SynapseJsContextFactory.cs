/*
 * Builds Synapse JS contexts that all share one metadata service and one message translator,
 * created from the options. Each Create call wires a fresh action invoker, action host factory and
 * connection factory around the given outbox. Disposing the factory disposes the shared metadata
 * service, which every context it created also holds.
 */
using System;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.WebBrowser.Internal;
using BrariVan.Synapse.WebBrowser.Internal.JsonSerialization;

namespace BrariVan.Synapse.WebBrowser.Transport.EventSource
{
    internal sealed class SynapseJsContextFactory : ISynapseJsContextFactory, IDisposable
    {
        /// <summary>
        /// Static, so one serializer instance is shared by contexts from every factory instance.
        /// The injected _serialiser goes to the action invoker instead.
        /// </summary>
        private static readonly SynapseJsonSerializer SynapseJsonSerializer = new SynapseJsonSerializer();
        private readonly IJsonSerializer _serialiser;
        private readonly ISynapseJsOptions _options;
        private readonly SynapseJsMetadataService _service;
        private readonly SynapseJsMessageTranslator _translator;

        public void Dispose()
        {
            _service.Dispose();
        }

        public SynapseJsContextFactory(IJsonSerializer serialiser, ISynapseJsOptions options)
        {
            _serialiser = serialiser;
            _service = new SynapseJsMetadataService(options.MetadataDirectory, options.DefaultActionTimeout);
            _translator = new SynapseJsMessageTranslator(_service);
            _options = options;
        }

        public ISynapseJsContext Create(IOutboxTransport outbox)
        {
            var actionInvoker = new SynapseJsHostedActionInvoker(outbox, _serialiser, _translator);
            var actionHostFactory = new SynapseJsActionHostFactory(_service, actionInvoker);
            // Each context gets its own messaging connection factory pointed at the configured
            // endpoint.
            var outboundConnectionFactory = new SynapseJsConnectionFactory(
                                                                           new MessagingConnectionFactory(_options.Endpoint),
                                                                           _translator,
                                                                           actionHostFactory,
                                                                           _service,
                                                                           _options);

            return new SynapseJsContext(outbox, SynapseJsonSerializer, _service, outboundConnectionFactory, actionInvoker);
        }
    }
}
