/*
 * Supplies Plexus with a pass-through marshaller for raw byte arrays. GetMarshaller rejects every
 * type but byte[], and the nested marshaller writes the array as-is on encode and returns the
 * whole stream as a new array on decode.
 */
using System;
using System.IO;
using Plexus;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge.Marshalling
{
	/// <summary>
	/// Provides Plexus with byte array marshaller
	/// </summary>
	internal sealed class ByteMarshallerProvider : IMarshallerProvider
	{
		public IMarshaller<T> GetMarshaller<T>()
		{
			if (typeof(T) != typeof(byte[]))
			{
				throw new InvalidOperationException("Only byte[] messages supported");
			}

			return new ByteMarshaller<T>();
		}

		/// <summary>
		/// Byte array marshaller
		/// </summary>
		private sealed class ByteMarshaller<T> : IMarshaller<T>
		{
			public string MessageId { get; } = "UNKNOWN";

			public void Encode(T obj, Stream stream)
			{
				var bytes = (byte[]) (object) obj;
				stream.Write(bytes, 0, bytes.Length);
			}

			public T Decode(Stream stream)
			{
				using (var memoryStream = new MemoryStream())
				{
					// Copies to the end of the stream, so the stream must hold exactly one
					// message.
					stream.CopyTo(memoryStream);
					return (T)(object) memoryStream.ToArray();
				}
			}
		}
	}
}
