/*
 * Pairs a discovery message type with the remote broker information it carries.
 */
namespace BrariVan.Synapse.Messaging.Server.RemoteDiscovery
{
    public interface IDiscoveryMessage
    {
        DiscoveryMessageType MessageType { get; }
        IRemoteBrokerInfo Data { get; }
    }
}
