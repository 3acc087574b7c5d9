/*
 * Discovers candidates for one action reference within a discovery location by writing a single
 * request over a messaging channel and reading one response. PerformCore overrides the base
 * handler's step that does this exchange, and the Logger override supplies this class's logger to
 * the base.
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
    internal sealed class DiscoveryByActionHandler : MessagingHandlerBase<IDiscoveryCandidate[]>
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The action reference and location are fixed at construction and mapped into the request
        /// each time PerformCore runs.
        /// </summary>
        private readonly ActionReference _reference;

        private readonly DiscoveryLocation _location;

        public DiscoveryByActionHandler(ActionReference reference, DiscoveryLocation location)
        {
            _reference = reference;
            _location = location;
        }

        protected override ILog Logger => Log;

        protected override async Task<IDiscoveryCandidate[]> PerformCore(
            IMessagingChannel channel,
            CancellationToken cancellationToken)
        {
            // Cancellation is checked before anything is logged or written, so an already
            // cancelled token sends no request.
            cancellationToken.ThrowIfCancellationRequested();

            Log.DebugFormat(
                "Discovery {0} by action {1} starting",
                channel.Id,
                _reference);

            Log.TraceFormat("Discovery {0}: sending request message", channel.Id);

            var request = new DiscoverByActionRequestMessage
            {
                Action = ProtocolDtoMapper.ToDto(_reference),
                Location = ProtocolDtoMapper.ToDto(_location),
            };

            await channel.WriteMessage(request, cancellationToken);

            Log.TraceFormat("Discovery {0}: waiting response message", channel.Id);

            DiscoveryResponseMessage response =
                await channel.ReadMessage<DiscoveryResponseMessage>(cancellationToken);

            // The count logged next is this list's size, which is also the length of the returned
            // array.
            List<DiscoveryCandidateMessage> messages = response.Candidates;

            Log.DebugFormat(
                "Discovery {0} by action {1} has been completed. {2} candidates have been found",
                channel.Id,
                _reference,
                messages.Count);

            // Each candidate message becomes one DiscoveryCandidate, in the same order: three
            // messages give a three-element array, and an empty list gives an empty array.
            return messages.Select(x => new DiscoveryCandidate(x)).ToArray();
        }
    }
}
