/*
 * Asks the server which candidates can serve a given action within a discovery location.
 * PerformCore runs on a messaging channel that the base handler supplies. It sends one request
 * built from the mapped action and location, reads one discovery response and wraps each returned
 * candidate message in a DiscoveryCandidate.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
  internal sealed class DiscoveryByActionHandler : MessagingHandlerBase<IDiscoveryCandidate[]>
  {
    private static readonly ILog Log = LogManager.GetLogger<DiscoveryByActionHandler>();

    private readonly ActionReference _reference;
    private readonly DiscoveryLocation _location;

    public DiscoveryByActionHandler(ActionReference reference, DiscoveryLocation location)
    {
      _reference = reference;
      _location = location;
    }

    protected override ILog Logger
    {
      get { return Log; }
    }

    /// <summary>
    /// Cancellation is checked before anything is written, and the same token goes to both the
    /// write and the read. An empty candidate list gives an empty array rather than null.
    /// </summary>
    protected override async Task<IDiscoveryCandidate[]> PerformCore(IMessagingChannel channel, CancellationToken cancellationToken)
    {
      cancellationToken.ThrowIfCancellationRequested();

      Log.DebugFormat("Discovery {0} by action {1} starting", channel.Id, _reference);

      Log.TraceFormat("Discovery {0}: sending request message", channel.Id);

      var message = new DiscoverByActionRequestMessage
      {
        Action = ProtocolDtoMapper.ToDto(_reference),
        Location = ProtocolDtoMapper.ToDto(_location)
      };

      await channel.WriteMessage(message, cancellationToken);

      Log.TraceFormat("Discovery {0}: waiting response message", channel.Id);
      var response = await channel.ReadMessage<DiscoveryResponseMessage>(cancellationToken);

      var candidates = response.Candidates;
      Log.DebugFormat("Discovery {0} by action {1} has been completed. {2} candidates have been found", channel.Id, _reference, candidates.Count);
      return candidates.Select(x => new DiscoveryCandidate(x)).ToArray<IDiscoveryCandidate>();
    }
  }
}
