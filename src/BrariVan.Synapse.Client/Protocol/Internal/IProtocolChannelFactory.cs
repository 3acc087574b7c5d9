/*
 * Opens a protocol channel on behalf of a given client identity, with cancellation.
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
