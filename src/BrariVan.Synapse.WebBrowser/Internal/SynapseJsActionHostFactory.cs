/*
 * Creates a SynapseJsActionHost per application reference and context id, handing every host the
 * same metadata service and hosted action invoker that this factory received.
 */
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    internal sealed class SynapseJsActionHostFactory : ISynapseJsActionHostFactory
    {
        private readonly ISynapseJsMetadataService _metadataService;
        private readonly ISynapseJsHostedActionInvoker _hostedActionInvoker;

        public SynapseJsActionHostFactory(ISynapseJsMetadataService metadataService,
            ISynapseJsHostedActionInvoker hostedActionInvoker)
        {
            _metadataService = metadataService;
            _hostedActionInvoker = hostedActionInvoker;
        }

        public IActionHost Create(IApplicationReference applicationReference, string contextId)
        {
            return new SynapseJsActionHost(applicationReference, _metadataService, _hostedActionInvoker, contextId);
        }
    }
}
