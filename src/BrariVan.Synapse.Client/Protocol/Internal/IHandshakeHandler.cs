/*
 * Runs the handshake directly on the raw transport channel, before any protocol messages are
 * exchanged.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IHandshakeHandler
    {
        Task PerformHandshake(ITransportChannel channel, CancellationToken cancellationToken);
    }
}
