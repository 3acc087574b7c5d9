/*
 * Declares asynchronous discovery operations: broadcasting connected, updated and disconnected
 * notices, pinging one broker by its Guid, and subscribing, under a local broker id, to incoming
 * discovery messages.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Messaging.Server.RemoteDiscovery
{
    public interface IDiscoveryProtocol
    {
        /// <summary>
        /// Broadcast self's disconnected message to other servers
        /// </summary>
        Task BroadcastDisconnected();

        Task BroadcastUpdated();

        Task BroadcastConnected();

        Task SendPing(Guid targetBrokerId);

        Task<IObservable<IDiscoveryMessage>> Subscribe(Guid localBrokerId);
    }
}
