/*
 * Discovers candidates for one application reference within a discovery location, using one
 * request and one response on the given messaging channel. The exchange lives in PerformCore, an
 * override of the base handler, and the Logger property hands the base this class's logger so the
 * base's messages appear under this type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class DiscoveryByApplicationHandler : MessagingHandlerBase<IDiscoveryCandidate[]>
    {
        private static readonly Common.Logging.ILog Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set once in the constructor and converted to a DTO on every call to PerformCore,
        /// together with the location.
        /// </summary>
        private readonly ApplicationReference _reference;

        private readonly DiscoveryLocation _location;

        public DiscoveryByApplicationHandler(ApplicationReference reference, DiscoveryLocation location)
        {
            _reference = reference;
            _location = location;
        }

        protected override Common.Logging.ILog Logger => Log;

        protected override async Task<IDiscoveryCandidate[]> PerformCore(
            IMessagingChannel channel,
            CancellationToken cancellationToken)
        {
            // A token that is already cancelled throws here, before logging or writing, so no
            // request leaves the client.
            cancellationToken.ThrowIfCancellationRequested();

            Log.DebugFormat(
                "Discovery {0} by application {1} starting",
                channel.Id,
                _reference);

            Log.TraceFormat("Discovery {0}: sending request message", channel.Id);

            var request = new DiscoverByApplicationRequestMessage
            {
                Application = ProtocolDtoMapper.ToDto(_reference),
                Location = ProtocolDtoMapper.ToDto(_location),
            };

            // The request is fully written before the response is awaited; the reply is read as a
            // DiscoveryResponseMessage.
            await channel.WriteMessage(request, cancellationToken);

            Log.TraceFormat("Discovery {0}: waiting response message", channel.Id);

            DiscoveryResponseMessage response =
                await channel.ReadMessage<DiscoveryResponseMessage>(cancellationToken);

            List<DiscoveryCandidateMessage> messages = response.Candidates;

            Log.DebugFormat(
                "Discovery {0} by application {1} completed. {2} candidates found.",
                channel.Id,
                _reference,
                messages.Count);

            // Maps candidate messages one to one in order; for example, two messages give a
            // two-element array, and an empty list gives an empty array.
            return messages.Select(x => new DiscoveryCandidate(x)).ToArray();
        }
    }
}
