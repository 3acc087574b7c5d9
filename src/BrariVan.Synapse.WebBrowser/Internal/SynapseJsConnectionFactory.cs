/*
 * Opens a connection for a given application and context id. It first fetches the app instance id
 * from the options, builds an action host for the application, then asks the messaging connection
 * factory for a connection under that identity, limited by the configured connection timeout and
 * the caller's token, and wraps the result in a SynapseJsConnection together with the message
 * translator and metadata service.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Model.References;
using BrariVan.Synapse.Model.Extensions;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    internal sealed class SynapseJsConnectionFactory : ISynapseJsConnectionFactory
    {
        private static readonly ILog Log = LogManager.GetLogger<SynapseJsConnectionFactory>();

        private readonly IMessagingConnectionFactory _messagingConnectionFactory;
        private readonly ISynapseJsMessageTranslator _messageTranslator;
        private readonly ISynapseJsActionHostFactory _actionHostFactory;
        private readonly ISynapseJsMetadataService _metadataService;
        private readonly ISynapseJsOptions _options;

        public SynapseJsConnectionFactory(IMessagingConnectionFactory messagingConnectionFactory,
            ISynapseJsMessageTranslator messageTranslator, ISynapseJsActionHostFactory actionHostFactory,
            ISynapseJsMetadataService metadataService, ISynapseJsOptions options)
        {
            _messagingConnectionFactory = messagingConnectionFactory;
            _messageTranslator = messageTranslator;
            _actionHostFactory = actionHostFactory;
            _metadataService = metadataService;
            _options = options;
        }

        public async Task<ISynapseJsConnection> Connect(IApplicationReference appReference, string contextId,
            CancellationToken cancellationToken)
        {
            Log.InfoFormat("Connecting as {0} with context id {1}", appReference, contextId);
            // This await happens before the timeout is armed and receives no cancellation token,
            // so its duration is not counted against ConnectionTimeout and the caller's token
            // cannot interrupt it.
            string appInstanceId = await _options.GetAppInstanceId().ConfigureAwait(false);
            Log.InfoFormat("Connecting as {0} with context id {1} and appInstanceId={2}", appReference, contextId, appInstanceId);

            IActionHost actionHost = _actionHostFactory.Create(appReference, contextId);
            // The linked source cancels when either the caller's token is cancelled or
            // ConnectionTimeout elapses, whichever comes first.
            using (var timeoutCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            {
                timeoutCancellation.CancelAfter(_options.ConnectionTimeout);
                // The await finishes inside the using block, so the linked source is disposed only
                // after Create completes; the timeout governs connection setup alone, not the
                // connection's later use.
                return new SynapseJsConnection(
                    await _messagingConnectionFactory.Create(new ClientIdentity(appReference.ToClientModel(), appInstanceId), actionHost,
                        timeoutCancellation.Token).ConfigureAwait(false), _messageTranslator, _metadataService);
            }
        }
    }
}
