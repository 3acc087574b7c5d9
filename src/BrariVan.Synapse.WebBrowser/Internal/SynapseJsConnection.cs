/*
 * Bridges JSON callers to a binary messaging connection. Invoke turns a JSON object into bytes
 * through the message translator, calls the connection as single-reply or streaming depending on
 * the action metadata, and decodes each binary reply back into JSON. Discover chooses one
 * discovery call on the connection from whichever reference the query carries, expands each
 * candidate into per-instance results using the metadata service, then filters those results by
 * every field the query sets. The narrower Discover overloads only build a query and delegate to
 * the general one. Disposing this object disposes the wrapped connection, so it owns that
 * connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Client;
using BrariVan.Synapse.Client.Protocol;
using BrariVan.Synapse.Model.Extensions;
using BrariVan.Synapse.Model.References;
using Newtonsoft.Json.Linq;
using BrokerReferenceMetadata = BrariVan.Synapse.Model.References.BrokerReference;
using ApplicationInstanceReference = BrariVan.Synapse.Model.References.ApplicationInstanceReference;

namespace BrariVan.Synapse.WebBrowser.Internal
{
    /// <summary>
    /// Wraps a messaging connection, translating JSON to and from binary and serving discovery
    /// queries.
    /// </summary>
    internal sealed class SynapseJsConnection : ISynapseJsConnection, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger<SynapseJsConnection>();

        /// <summary>
        /// Owned by this object: Dispose disposes it, so it must not be shared with code that
        /// outlives this wrapper.
        /// </summary>
        private readonly IMessagingConnection _connection;
        private readonly ISynapseJsMessageTranslator _messageTranslator;
        private readonly ISynapseJsMetadataService _metadataService;

        public SynapseJsConnection(IMessagingConnection connection, ISynapseJsMessageTranslator messageTranslator,
            ISynapseJsMetadataService metadataService)
        {
            _connection = connection;
            _messageTranslator = messageTranslator;
            _metadataService = metadataService;
        }

        /// <summary>
        /// Both translation steps run inside the subscription. A failure encoding the input or
        /// decoding a reply therefore reaches the subscriber as OnError instead of being thrown
        /// from Invoke itself.
        /// </summary>
        public IObservable<JObject> Invoke(SynapseJsServiceMetadata synapseServiceMetadata, JObject inputData)
        {
            // The call runs lazily once per subscription, so each subscriber invokes the remote
            // action again.
            return Observable
                .Create<byte[]>(
                    async (observer, cancellationToken) =>
                    {
                        Log.InfoFormat("Invoke service {0} with data {1}", synapseServiceMetadata,
                            inputData.ToString(Newtonsoft.Json.Formatting.None).TruncateLongString(100));

                        // The action kind is fixed here from the streaming flag in the service
                        // metadata, before any bytes are sent.
                        RemoteActionMetadata metadata = GetRemoteActionMetadata(synapseServiceMetadata);
                        // The input is encoded against the service's input message reference, so
                        // the JSON must match that message's fields.
                        byte[] input = RecodeInputMessage(inputData, synapseServiceMetadata.InputMessageReference);

                        // Single-reply actions emit exactly one result and complete; any other
                        // kind is relayed as a stream.
                        if (metadata.Action.Kind == ActionKind.Action)
                        {
                            // The token is the one Rx supplies for this subscription, so disposing
                            // the subscription before the reply arrives cancels this call.
                            byte[] result =
                                await _connection.Invoke(metadata, input, cancellationToken).ConfigureAwait(false);
                            observer.OnNext(result);
                            observer.OnCompleted();

                            // The observer has already completed, so there is nothing left to
                            // release when the subscriber disposes.
                            return Disposable.Empty;
                        }

                        // Disposing the returned subscription unsubscribes from the stream;
                        // cancelling the token only covers the call that starts it.
                        return (await _connection.InvokeStreaming(metadata, input, cancellationToken)
                            .ConfigureAwait(false)).Subscribe(observer);
                    })
                .Select(x => RecodeOutputMessage(x, synapseServiceMetadata.OutputMessageReference));
        }

        public async Task<SynapseJsDiscoveryResult[]> Discover(SynapseJsDiscoveryQuery query)
        {
            Log.InfoFormat("Discovering by query {0}", query);
            // The same location is passed unchanged to whichever discovery call is chosen below.
            DiscoveryLocation location = query.Location;
            IDiscoveryCandidate[] candidates;

            // The action reference wins over the application, which wins over messages; the other
            // fields only filter results afterwards.
            if (query.ActionReference != null)
            {
                // Query references are metadata-model types and are converted to the client model
                // before they reach the connection.
                candidates = await _connection.DiscoveryByAction(query.ActionReference.ToClientModel(), location)
                    .ConfigureAwait(false);
            }
            else if (query.ApplicationReference != null)
            {
                candidates = await _connection.DiscoveryByApplication(query.ApplicationReference.ToClientModel(), location)
                    .ConfigureAwait(false);
            }
            else if (query.InputMessageReference != null)
            {
                if (query.OutputMessageReference != null)
                {
                    // With both message references set, the connection is asked for actions that
                    // take this input and return this output.
                    candidates = await _connection.DiscoveryByMessage(query.InputMessageReference.ToClientModel(),
                        query.OutputMessageReference.ToClientModel(), location).ConfigureAwait(false);
                }
                else
                {
                    candidates = await _connection
                        .DiscoveryByMessage(query.InputMessageReference.ToClientModel(), location).ConfigureAwait(false);
                }
            }
            else
            {
                // Instance, broker, machine name or mode alone cannot start a discovery.
                throw new InvalidOperationException(
                    $"Application, action or input message reference must be provided for discovery request");
            }

            // Every query field is applied again as a filter, including the one used to start
            // discovery, and the Mode flags decide which instance entries survive.
            return ConvertCandidates(candidates, query).ToArray();
        }

        public async Task<SynapseJsDiscoveryResult[]> Discover(IMessageReference inputMessageReference)
        {
            Log.InfoFormat("Discovering by input {0}", inputMessageReference);
            var query = new SynapseJsDiscoveryQuery()
            {
                InputMessageReference = inputMessageReference
            };
            // Only the input message is set, so the output message is not filtered.
            return await Discover(query);
        }

        /// <summary>
        /// Mode is left at its default in this query, so the mode filters in ConvertCandidates see
        /// that default value.
        /// </summary>
        public async Task<SynapseJsDiscoveryResult[]> Discover(IMessageReference inputMessageReference,
            IMessageReference outputMessageReference)
        {
            Log.InfoFormat("Discovering by input {0} and output {1}", inputMessageReference, outputMessageReference);
            var query = new SynapseJsDiscoveryQuery()
            {
                InputMessageReference = inputMessageReference,
                OutputMessageReference = outputMessageReference,
            };
            return await Discover(query);
        }

        public async Task<SynapseJsDiscoveryResult[]> Discover(IActionReference actionReference)
        {
            Log.InfoFormat("Discovering by action {0}", actionReference);
            var query = new SynapseJsDiscoveryQuery()
            {
                ActionReference = actionReference
            };
            return await Discover(query);
        }

        public async Task<SynapseJsDiscoveryResult[]> Discover(IApplicationReference applicationReference)
        {
            Log.InfoFormat("Discovering by application {0}", applicationReference);
            var query = new SynapseJsDiscoveryQuery()
            {
                ApplicationReference = applicationReference
            };
            return await Discover(query);
        }

        /// <summary>
        /// Filters are chained lazily and run in one pass when ToArray enumerates them, so
        /// ConvertCandidate runs once per candidate during that pass.
        /// </summary>
        private SynapseJsDiscoveryResult[] ConvertCandidates(IEnumerable<IDiscoveryCandidate> candidates,
            SynapseJsDiscoveryQuery query)
        {
            // SelectMany flattens each candidate into its instance 0 entry followed by its nonzero
            // instance entries.
            IEnumerable<SynapseJsDiscoveryResult> ret = candidates.SelectMany(ConvertCandidate);

            if (query.ApplicationReference != null)
                ret = ret.Where(x => Equals(x.Host.Application, query.ApplicationReference));

            if (query.ActionReference != null)
                ret = ret.Where(x => Equals(x.ActionReference, query.ActionReference));

            if (query.InputMessageReference != null)
                ret = ret.Where(x => Equals(x.InputMessageReference, query.InputMessageReference));

            if (query.OutputMessageReference != null)
                ret = ret.Where(x => Equals(x.OutputMessageReference, query.OutputMessageReference));

            // Instance is nullable, so a query can ask for instance 0 explicitly, which differs
            // from leaving it unset.
            if (query.Instance.HasValue)
                ret = ret.Where(x => Equals(x.Host.Instance, query.Instance.Value));

            // Brokers are matched only by Id. Results whose host has no broker give a null Id and
            // fail this filter unless the query's broker Id is also null.
            if (query.BrokerReference != null)
                ret = ret.Where(x => Equals(x.Host.Broker?.Id, query.BrokerReference.Id));

            // Equals on two strings compares them ordinally, so the machine name must match
            // exactly, including case.
            if (query.MachineName != null)
                ret = ret.Where(x => Equals(x.MachineName, query.MachineName));

            // Instance 0 marks the proxy entry; without the Host flag only instance 0 is kept,
            // without the Proxy flag it is removed, and with neither flag nothing is returned.
            if ((query.Mode & DiscoveryMode.ServiceInstances) == 0)
                ret = ret.Where(x => x.Host.Instance == 0);

            // For example, a candidate listing instances 0, 3 and 5 yields entries for 0, 3 and 5.
            // With only Service set, entry 0 remains; with only ServiceInstances set, entries 3
            // and 5 remain.
            if ((query.Mode & DiscoveryMode.Service) == 0)
                ret = ret.Where(x => x.Host.Instance != 0);

            return ret.ToArray();
        }

        /// <summary>
        /// This is an iterator, so the metadata lookup below runs only when the results are
        /// enumerated, once per enumeration.
        /// </summary>
        private IEnumerable<SynapseJsDiscoveryResult> ConvertCandidate(IDiscoveryCandidate candidate)
        {
            // The service is looked up at instance 0 from the candidate's application and action.
            // The real instance numbers and broker are attached to each result afterwards.
            SynapseJsServiceMetadata service =
                _metadataService.GetService(
                    new ApplicationInstanceReference(candidate.Application.ToMetadataModel(), 0),
                    candidate.Action.ToMetadataModel());
            // Only the broker Id is carried into the results; the machine name is kept as a
            // separate result field.
            var brokerReference = candidate.Broker != null
                ? new BrokerReferenceMetadata(candidate.Broker.Id)
                : null;
            // A candidate without a broker gives a null machine name, which then fails any
            // MachineName filter.
            string machineName = candidate.Broker?.MachineName;

            // Each candidate always gives one instance 0 entry, plus one entry per nonzero
            // instance it lists.
            yield return new SynapseJsDiscoveryResult(
                new ApplicationInstanceReference(service.Host.Application, 0, brokerReference),
                machineName, service.ActionReference, service.Action, service.Timeout, service.InputMessage,
                service.OutputMessage);

            // Zero is skipped because the instance 0 entry was already yielded above.
            foreach (int instanceId in candidate.Instances.Where(x => x != 0))
            {
                yield return new SynapseJsDiscoveryResult(
                    new ApplicationInstanceReference(service.Host.Application, instanceId, brokerReference), machineName,
                    service.ActionReference, service.Action, service.Timeout, service.InputMessage,
                    service.OutputMessage);
            }
        }

        private byte[] RecodeInputMessage(JObject inputData, IMessageReference messageReference)
        {
            return _messageTranslator.Convert(inputData, messageReference);
        }

        /// <summary>
        /// The parameter holds the reply bytes, which are decoded against the output message
        /// reference into a JSON object.
        /// </summary>
        private JObject RecodeOutputMessage(byte[] inputData, IMessageReference messageReference)
        {
            return _messageTranslator.Convert(inputData, messageReference);
        }

        public void Dispose()
        {
            _connection.Dispose();
        }

        /// <summary>
        /// Host, action and message references are all converted to the client model and combined
        /// into the metadata the connection needs to route the call.
        /// </summary>
        private static RemoteActionMetadata GetRemoteActionMetadata(SynapseJsServiceMetadata synapseServiceMetadata)
        {
            // Only the action's streaming flag decides the kind; any non-streaming action is
            // called as single-reply.
            return new RemoteActionMetadata(synapseServiceMetadata.Host.ToClientModel(),
                new ActionMetadata(synapseServiceMetadata.ActionReference.ToClientModel(),
                    synapseServiceMetadata.InputMessageReference.ToClientModel(),
                    synapseServiceMetadata.OutputMessageReference.ToClientModel(),
                    synapseServiceMetadata.Action.IsStreaming() ? ActionKind.Streaming : ActionKind.Action));
        }
    }
}
