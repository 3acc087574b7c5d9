/*
 * Turns one received DiscoveryCandidateMessage into an IDiscoveryCandidate. The constructor maps
 * each DTO field through ProtocolDtoMapper and builds the broker reference from the message's
 * broker id and machine name. Every property has a private setter and is assigned only in the
 * constructor, so the object does not change after it is built.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Messaging;
using BrariVan.Synapse.Messaging.ProtocolV1;
using DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class DiscoveryCandidate : IDiscoveryCandidate
    {
        public DiscoveryCandidate(DiscoveryCandidateMessage message)
        {
            Application = ProtocolDtoMapper.FromDto(message.Application);
            Action = ProtocolDtoMapper.FromDto(message.Action);
            InputMessage = ProtocolDtoMapper.FromDto(message.InputMessage);
            OutputMessage = ProtocolDtoMapper.FromDto(message.OutputMessage);
            IsStream = message.IsStream;
            TimeoutMs = message.TimeoutMs;
            // Assigned directly from the message; no copy is made here.
            Instances = message.Instances;
                
            Broker = CreateReference(message);
        }

        public ApplicationReference Application { get; private set; }
        public ActionReference Action { get; private set; }
        public MessageReference InputMessage { get; private set; }
        public MessageReference OutputMessage { get; private set; }
        public bool IsStream { get; private set; }
        public int TimeoutMs { get; private set; }
        public IEnumerable<int> Instances { get; private set; }
        public BrokerReference Broker { get; private set; }

        /// <summary>
        /// Returns null when either the broker object or the machine name is missing, so Broker can
        /// be null and callers must handle that case.
        /// </summary>
        private BrokerReference CreateReference(DiscoveryCandidateMessage message)
        {
            if (message.Broker == null || message.MachineName == null)
            {
                return null;
            }

            // Both parts come from the message: the broker id goes through
            // CommonExtensions.Convert, and the machine name is used as it is.
            return new BrokerReference(
                CommonExtensions.Convert(message.Broker.Id), 
                message.MachineName);
        }
    }
}
