/*
 * Runs the authentication exchange for a client identity over an already opened protocol channel.
 */
using System.Threading;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IAuthenticationHandler
    {
        Task PerformAuthentication(ClientIdentity clientIdentity, IProtocolChannel channel, CancellationToken cancellationToken);
    }
}
