/*
 * Moves discovery messages: subscribing yields an observable of incoming messages, sending targets
 * one broker by Guid, and broadcasting names no target.
 */
using System;
using System.Threading.Tasks;

namespace BrariVan.Synapse.Messaging.Server.RemoteDiscovery
{
    public interface IDiscoveryTransport
    {
        Task<IObservable<IDiscoveryMessage>> Subscribe();

        Task Send(Guid remoteBrokerId, IDiscoveryMessage message);

        Task Broadcast(IDiscoveryMessage message);
    }
}
