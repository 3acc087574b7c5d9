/*
 * Wraps the protobuf Serializer around in-memory streams to turn protocol messages into byte
 * arrays and back.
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
			// A null buffer is read as an empty stream.
			using (var memoryStream = buffer != null ? new MemoryStream(buffer) : new MemoryStream())
				return Serializer.Deserialize(memoryStream, type);
		}

		public byte[] Serialize(object data)
		{
			// Null data serializes to an empty array.
			if (data == null)
				return new byte[0];

			using (var memoryStream = new MemoryStream())
			{
				Serializer.Serialize(memoryStream, data);
				memoryStream.Seek(0, SeekOrigin.Begin);
				return memoryStream.ToArray();
			}
		}
	}
}
