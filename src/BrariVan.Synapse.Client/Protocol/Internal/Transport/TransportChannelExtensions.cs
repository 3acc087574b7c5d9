/*
 * Convenience overloads that read or write with CancellationToken.None. They wait until the
 * operation finishes or fails.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Protocol.Internal.Transport
{
    internal static class TransportChannelExtensions
    {
        public static Task WriteMessage(this ITransportChannel channel, byte[] message)
        {
            return channel.WriteMessage(message, CancellationToken.None);
        }

        public static Task<byte[]> ReadMessage(this ITransportChannel channel)
        {
            return channel.ReadMessage(CancellationToken.None);
        }
    }
}
