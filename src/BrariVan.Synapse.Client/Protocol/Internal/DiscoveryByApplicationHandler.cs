/*
 * Asks the server which candidates belong to a given application within a discovery location. The
 * base handler provides the messaging channel. PerformCore sends one request holding the mapped
 * application reference and location, waits for one discovery response and turns each candidate
 * message into a DiscoveryCandidate.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
  internal sealed class DiscoveryByApplicationHandler : MessagingHandlerBase<IDiscoveryCandidate[]>
  {
    private static readonly ILog Log = LogManager.GetLogger<DiscoveryByApplicationHandler>();

    private readonly ApplicationReference _reference;
    private readonly DiscoveryLocation _location;

    public DiscoveryByApplicationHandler(ApplicationReference reference, DiscoveryLocation location)
    {
      _reference = reference;
      _location = location;
    }

    protected override ILog Logger
    {
      get { return Log; }
    }

    /// <summary>
    /// The write must finish before the read, because the response answers this request. A
    /// cancelled token stops the call before anything is sent, and zero candidates give an empty
    /// array.
    /// </summary>
    protected override async Task<IDiscoveryCandidate[]> PerformCore(IMessagingChannel channel, CancellationToken cancellationToken)
    {
      cancellationToken.ThrowIfCancellationRequested();

      Log.DebugFormat("Discovery {0} by application {1} starting", channel.Id, _reference);

      Log.TraceFormat("Discovery {0}: sending request message", channel.Id);

      var message = new DiscoverByApplicationRequestMessage
      {
        Application = ProtocolDtoMapper.ToDto(_reference),
        Location = ProtocolDtoMapper.ToDto(_location)
      };

      await channel.WriteMessage(message, cancellationToken);

      Log.TraceFormat("Discovery {0}: waiting response message", channel.Id);
      var response = await channel.ReadMessage<DiscoveryResponseMessage>(cancellationToken);

      var candidates = response.Candidates;
      Log.DebugFormat("Discovery {0} by application {1} completed. {2} candidates found.", channel.Id, _reference, candidates.Count);

      return candidates.Select(x => new DiscoveryCandidate(x)).ToArray<IDiscoveryCandidate>();
    }
  }
}
