/*
 * Exposes the serialization info that a client's messages use.
 */
using BrariVan.Synapse.Serialization;

namespace BrariVan.Synapse.Messaging.Server.Protocol
{
    public interface IClientSettings
    {
        SerializationInfo SerializationInfo { get; }
    }
}
