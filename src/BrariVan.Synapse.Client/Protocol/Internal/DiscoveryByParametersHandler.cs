/*
 * Asks the server for candidates that take a given input message reference within a discovery
 * location, optionally narrowed to a given output message reference. PerformCore writes one
 * request on the channel the base handler supplies, reads one discovery response and maps every
 * candidate message into a DiscoveryCandidate.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
  internal sealed class DiscoveryByParametersHandler : MessagingHandlerBase<IDiscoveryCandidate[]>
  {
    private static readonly ILog Log = LogManager.GetLogger<DiscoveryByParametersHandler>();

    private readonly MessageReference _input;
    /// <summary>
    /// May be null; the request then carries a null output message instead of a mapped one.
    /// </summary>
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
      get { return Log; }
    }

    /// <summary>
    /// Follows the same order as the other discovery requests: a cancellation check, one write,
    /// then one read. A null output appears as empty text in the formatted log lines.
    /// </summary>
    protected override async Task<IDiscoveryCandidate[]> PerformCore(IMessagingChannel channel, CancellationToken cancellationToken)
    {
      cancellationToken.ThrowIfCancellationRequested();

      Log.DebugFormat("Discovery {0} by parameters {1} and {2} starting", channel.Id, _input, _output);

      Log.TraceFormat("Discovery {0}: sending request message", channel.Id);

      var message = new DiscoverByParametersRequestMessage
      {
        InputMessage = ProtocolDtoMapper.ToDto(_input),
        OutputMessage = _output == null ? null : ProtocolDtoMapper.ToDto(_output),
        Location = ProtocolDtoMapper.ToDto(_location)
      };

      await channel.WriteMessage(message, cancellationToken);

      Log.TraceFormat("Discovery {0}: waiting response message", channel.Id);
      var response = await channel.ReadMessage<DiscoveryResponseMessage>(cancellationToken);

      var candidates = response.Candidates;
      Log.DebugFormat("Discovery {0} by parameters {1} and {2} completed. {3} candidates found", channel.Id, _input, _output,candidates.Count);

      return candidates.Select(x => new DiscoveryCandidate(x)).ToArray<IDiscoveryCandidate>();
    }
  }
}
