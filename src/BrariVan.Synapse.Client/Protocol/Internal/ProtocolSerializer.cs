/*
 * Turns objects into bytes and back with the DB.ProtoBuf serializer, using a fresh memory stream
 * for each call.
 */
using System;
using System.IO;
using DB.ProtoBuf;

namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal sealed class ProtocolSerializer : IProtocolSerializer
    {
        public object Deserialize(byte[] buffer, Type type)
        {
            using (var stream = buffer != null ? new MemoryStream(buffer) : new MemoryStream())
            {
                return Serializer.Deserialize(stream, type);
            }
        }

        public byte[] Serialize(object data)
        {
            // Null serializes to an empty array, and Deserialize reads a null buffer as an empty
            // stream, so neither direction rejects missing data.
            if (data == null)
            {
                return new byte[0];
            }

            using (var stream = new MemoryStream())
            {
                Serializer.Serialize(stream, data);
                stream.Seek(0, SeekOrigin.Begin);
                return stream.ToArray();
            }
        }
    }
}
