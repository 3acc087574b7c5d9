/*
 * Shortcuts for reading and writing envelopes on a protocol channel that pass
 * CancellationToken.None, so the caller cannot cancel these calls.
 */
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal static class ProtocolChannelExtensions
    {
        public static async Task WriteMessage(this IProtocolChannel channel, EnvelopeMessage message)
        {
            await channel.WriteMessage(message, CancellationToken.None);
        }

        public static async Task<EnvelopeMessage> ReadMessage(this IProtocolChannel channel)
        {
            return await channel.ReadMessage(CancellationToken.None);
        }
    }
}
