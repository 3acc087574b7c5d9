/*
 * Sends and receives broker-to-broker messages over a multi-machine transport. Incoming bytes are
 * deserialized once, filtered for duplicates by message id and shared between subscribers, then
 * split by message type into invocations and broker status updates. Outgoing invocations and
 * status messages are wrapped in a MultiMachineMessage envelope. Each envelope is stamped with a
 * fresh id and sent with a few retries on exceptions.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Environment.Environment;
using BrariVan.Synapse.Messaging.MultiMachine;
using BrariVan.Synapse.Messaging.Server.Protocol;
using BrariVan.Synapse.Messaging.Server.RemoteDiscovery;
using BrariVan.Synapse.Model.References;
using DB.ProtoBuf.Common;
using Guid = System.Guid;

namespace BrariVan.Synapse.Messaging.Server.MultiMachine
{
    internal sealed class MultiMachineTransportFacade : IMultiMachineTransportFacade
    {
        private static readonly ILog Log = LogManager.GetLogger<MultiMachineTransportFacade>();

        /// <summary>
        /// Number of retries after the first attempt, so a send is tried at most three times.
        /// </summary>
        private const int SendRetryCount = 2;
        private const int DelayBetweenSendRetryInMs = 250;
        /// <summary>
        /// How many recent message ids are remembered for duplicate detection.
        /// </summary>
        private const int ReceivedMessagesWindowSize = 256;

        private readonly IMultiMachineTransport _transport;
        private readonly IIdentityProvider _identityProvider;

        private readonly IObservable<MultiMachineMessage> _incomingMessages;

        /// <summary>
        /// Counts accepted ids only, and decides when the window is full.
        /// </summary>
        private int _receivedMessagesCount;
        /// <summary>
        /// The queue keeps the order in which ids arrived, for eviction, while the dictionary gives
        /// fast membership tests; its values are unused.
        /// </summary>
        private readonly ConcurrentQueue<Guid> _receivedMessagesWindow = new ConcurrentQueue<Guid>();
        private readonly ConcurrentDictionary<Guid, object> _receivedMessagesSet = new ConcurrentDictionary<Guid, object>();
        
        // ReSharper disable once SuggestBaseTypeForParameter   
        public MultiMachineTransportFacade(IIdentityProvider identityProvider, IMultiMachineTransport transport)
        {
            this._transport = transport;
            _identityProvider = identityProvider;

            // Publish().RefCount() shares one subscription to the transport among all subscribers
            // of Invocations and StatusUpdates, so each message is deserialized and deduplicated
            // once. That subscription starts with the first subscriber and ends when the last one
            // leaves.
            _incomingMessages = transport
                .IncomingMessages
                .Select(x => x.Deserialize<MultiMachineMessage>())
                .Where(ShouldHandleMessage)
                .Do(x=>{Log.DebugFormat("Received {0} multi-machine message", x.MessageType);})
                .Publish().RefCount();
        }

        /// <summary>
        /// Each get builds a new filtered view over the shared stream rather than a separate
        /// transport subscription.
        /// </summary>
        public IObservable<MultiMachineInvocationMessage> Invocations
        {
            get
            {
                return _incomingMessages
                            .Where(x => x.MessageType == MultiMachineMessageType.InvocationMessage)
                            .Select(ProtoHelper.ConvertToInvocationMessage);
            }
        }

        public IObservable<IDiscoveryMessage> StatusUpdates
        {
            get
            {
                return _incomingMessages
                    .Where(x => x.MessageType == MultiMachineMessageType.BrokerInfoMessage)
                    .Select(x =>x.Info.ToModel());
            }
        }

        public async Task<bool> SendInvocation(
            IApplicationInstanceReference localSource, 
            IApplicationInstanceReference remoteTarget, 
            Guid id, 
            byte[] bytes)
        {
            Log.InfoFormat("Sending incovation from {0} to {1}", localSource, remoteTarget);

            // The header id carries the caller's id. TrySend sets the envelope's own Id to a fresh
            // guid, and that Id is the one ShouldHandleMessage checks.
            var envelope = new MultiMachineMessage
            {
                MessageType = MultiMachineMessageType.InvocationMessage,
                Header = new MultiMachineMessageHeader
                {
                    Target = remoteTarget.ToDto(_identityProvider),
                    Source = localSource.ToDto(_identityProvider),
                    Id = id.Convert()
                },
                Message = bytes
            };

            return await TrySend(envelope, remoteTarget.Broker.Id.ToString());
        }

        public async Task<bool> SendTargetedStatus(Guid remoteBrokerId, IDiscoveryMessage message)
        {
            Log.InfoFormat("Sending status {0} to {1}", message.MessageType, remoteBrokerId);

            return await TrySend(PackToEnvelope(message), remoteBrokerId.ToString());
        }

        public async Task<bool> BroadcastStatus(IDiscoveryMessage message)
        {
            Log.InfoFormat("Broadcasting status {0}", message.MessageType);

            // No target is passed, so TrySend sends to an empty target string.
            return await TrySend(PackToEnvelope(message));
        }

        private bool ShouldHandleMessage(MultiMachineMessage message)
        {
            // Messages without an id are never treated as duplicates.
            if (message.Id == null)
            {
                return true;
            }

            var id = message.Id.Convert();
            // TryAdd fails only when the id is already in the set, which is what marks a
            // duplicate.
            if (!_receivedMessagesSet.TryAdd(id, null))
            {
                Log.WarnFormat("Skipping message {0} because it is already handled earlier", id);
                return false;
            }

            Guid removedMessageId;
            // Example: the 257th accepted id takes the count to 257, above the window of 256. The
            // oldest id is then dequeued and removed from the set, so the set holds 256 ids after
            // each call.
            if (Interlocked.Increment(ref _receivedMessagesCount) > ReceivedMessagesWindowSize &&
                _receivedMessagesWindow.TryDequeue(out removedMessageId))
            {
                object tmp;
                _receivedMessagesSet.TryRemove(removedMessageId, out tmp);
            }

            _receivedMessagesWindow.Enqueue(id);

            return true;
        }

        private async Task<bool> TrySend(MultiMachineMessage message, string target = null)
        {
            target = target ?? string.Empty;
            var id = Guid.NewGuid();
            message.Id = id.Convert();
            Log.InfoFormat("Sending multi-machine message {0} to {1}", id, target);

            var data = ProtoHelper.Serialize(message);

            // Each exception lowers retriesLeft from 2 to 1, then 0, then -1, and only at -1 is it
            // rethrown. That gives at most three attempts, with a 250 ms pause before each retry.
            var retriesLeft = SendRetryCount;
            bool result;
            while (true)
            {
                try
                {
                    // A false return is not an exception, so it ends the loop and is returned
                    // without a retry.
                    result = await _transport.TrySendToServer(_identityProvider.Id.ToString(), target, data);
                }
                catch (System.Exception e)
                {
                    retriesLeft--;
                    if (retriesLeft < 0)
                        throw;

                    Log.WarnFormat("Exception while trying to send multi-machine message {0} to {1}: {2}. Retrying...", id, target, e.Message);
                    await Task.Delay(DelayBetweenSendRetryInMs);
                    continue;
                }

                break;
            }

            return result;
        }

        private MultiMachineMessage PackToEnvelope(IDiscoveryMessage discoveryMessage)
        {
            return new MultiMachineMessage
            {
                MessageType = MultiMachineMessageType.BrokerInfoMessage,
                Info = discoveryMessage.ToDto(_identityProvider)
            };
        }
    }
}
