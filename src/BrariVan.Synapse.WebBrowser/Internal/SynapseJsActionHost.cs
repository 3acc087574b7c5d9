/*
 * Serves hosted actions for one application within one context id. Each request, plain or
 * streaming, builds a new SynapseJsHostedAction from the service metadata found for the action,
 * the hosted action invoker and the context id. The metadata lookup always uses instance number 0
 * of this host's application, with the action reference converted to metadata form by
 * MetadataModelMapper.
 */
using Common.Logging;
using BrariVan.Synapse.Client;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Model.References;
using ActionReference = BrariVan.Synapse.Client.ActionReference;
using ApplicationInstanceReference = BrariVan.Synapse.Model.References.ApplicationInstanceReference;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    internal sealed class SynapseJsActionHost : IActionHost
    {
        private static readonly ILog Log = LogManager.GetLogger<SynapseJsActionHost>();

        private readonly IApplicationReference _applicationReference;
        private readonly ISynapseJsMetadataService _metadataService;
        private readonly ISynapseJsHostedActionInvoker _hostedActionInvoker;
        private readonly string _contextId;

        public SynapseJsActionHost(IApplicationReference applicationReference, ISynapseJsMetadataService metadataService,
            ISynapseJsHostedActionInvoker hostedActionInvoker, string contextId)
        {
            _applicationReference = applicationReference;
            _metadataService = metadataService;
            _hostedActionInvoker = hostedActionInvoker;
            _contextId = contextId;
        }

        public IHostedAction GetAction(ActionReference actionReference)
        {
            Log.InfoFormat("GetAction {0}", actionReference);
            return CreateHostedAction(actionReference);
        }

        public IHostedStreamingAction GetStreaming(ActionReference actionReference)
        {
            Log.InfoFormat("GetStreaming {0}", actionReference);
            return CreateHostedAction(actionReference);
        }

        /// <summary>
        /// Both GetAction and GetStreaming return the result of this one method, so a
        /// SynapseJsHostedAction serves as both IHostedAction and IHostedStreamingAction.
        /// </summary>
        private SynapseJsHostedAction CreateHostedAction(ActionReference actionReference)
        {
            // Nothing is cached: every call repeats the metadata lookup and creates a new hosted
            // action object.
            return new SynapseJsHostedAction(
                _metadataService.GetService(new ApplicationInstanceReference(_applicationReference, 0), actionReference.ToMetadataModel()),
                _hostedActionInvoker,
                _contextId);
        }
    }
}
