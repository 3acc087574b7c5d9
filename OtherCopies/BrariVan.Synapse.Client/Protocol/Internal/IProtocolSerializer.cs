/*
 * Converts objects to byte arrays and back; the target type is passed in for deserialization.
 */
using System;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IProtocolSerializer
    {
        object Deserialize(byte[] buffer, Type type);
        byte[] Serialize(object data);
    }
}
