/*
 * Exposes the remote brokers map together with asynchronous connect and disconnect operations.
 */
using System.Threading.Tasks;

namespace BrariVan.Synapse.Messaging.Server.RemoteDiscovery
{
    internal interface IDiscoveryManager
    {
        IRemoteBrokersMap RemoteBrokersMap { get; }

        Task Connect();

        Task Disconnect();
    }
}
