/*
 * Asks the remote side of a messaging channel for discovery candidates that match an input message
 * reference, an optional output message reference and a location. PerformCore writes one
 * DiscoverByParametersRequestMessage and then reads one DiscoveryResponseMessage from the same
 * channel. It wraps every returned candidate in a DiscoveryCandidate and returns them as an array.
 * The three constructor values are read-only, and only PerformCore reads them; the Logger override
 * gives the base class this type's logger.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging;
using BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class DiscoveryByParametersHandler : MessagingHandlerBase<IDiscoveryCandidate[]>
    {
        private static readonly ILog Log = LogManager.GetCurrentClassLogger();

        private readonly MessageReference _input;
        private readonly MessageReference _output;
        private readonly DiscoveryLocation _location;

        public DiscoveryByParametersHandler(MessageReference input, MessageReference output, DiscoveryLocation location)
        {
            _input = input;
            _output = output;
            _location = location;
        }

        protected override ILog Logger
        {
            get
            {
                return Log;
            }
        }

        /// <summary>
        /// The request must be written before the read, since the reply arrives on the same
        /// channel. The token is checked first, so a token that is already cancelled stops the call
        /// before anything is sent.
        /// </summary>
        protected override async Task<IDiscoveryCandidate[]> PerformCore(IMessagingChannel channel, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();

            Log.DebugFormat("Discovery {0} by parameters {1} and {2} starting", channel.Id, _input, _output);

            Log.TraceFormat("Discovery {0}: sending request message", channel.Id);

            // A null _output is sent as a null OutputMessage instead of being passed to the
            // mapper; _input and _location are always mapped.
            var request = new DiscoverByParametersRequestMessage
            {
                InputMessage = ProtocolDtoMapper.ToDto(_input),
                OutputMessage = _output == null ? null : ProtocolDtoMapper.ToDto(_output),
                Location = ProtocolDtoMapper.ToDto(_location)
            };

            await channel.WriteMessage(request, cancellationToken);

            Log.TraceFormat("Discovery {0}: waiting response message", channel.Id);

            // # Return
            var message = await channel.ReadMessage<DiscoveryResponseMessage>(cancellationToken);

            var candidateMessages = message.Candidates;

            // The count is taken from the raw candidate messages before they are mapped.
            Log.DebugFormat("Discovery {0} by parameters {1} and {2} completed. {3} candidates found",
                channel.Id, 
                _input,
                _output,
                candidateMessages.Count);

            // Mapping...
            var candidates = candidateMessages
                .Select(x => new DiscoveryCandidate(x))
                .ToArray();

            // An empty Candidates list gives an empty array, not null.
            return candidates;
        }
    }
}
