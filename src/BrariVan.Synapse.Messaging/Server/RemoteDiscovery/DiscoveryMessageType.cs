/*
 * Kinds of remote discovery message; the members have no explicit values, so Connected is 0.
 */
namespace BrariVan.Synapse.Messaging.Server.RemoteDiscovery
{
    public enum DiscoveryMessageType
    {
        Connected,
        Ping,
        Update,
        Disconnected
    }

}
