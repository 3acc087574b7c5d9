/*
 * Converts objects to bytes and back; the caller supplies the target type.
 */
using System;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal interface IProtocolSerializer
    {
        byte[] Serialize(object data);

        object Deserialize(byte[] buffer, Type type);
    }
}
