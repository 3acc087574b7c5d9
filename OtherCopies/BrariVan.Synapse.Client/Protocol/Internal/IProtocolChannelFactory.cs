/*
 * Asynchronously creates a protocol channel for a given client identity, taking a cancellation
 * token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IProtocolChannelFactory
    {
        Task<IProtocolChannel> Create(ClientIdentity clientIdentity, CancellationToken cancellationToken);
    }
}
