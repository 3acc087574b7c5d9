/*
 * Converts between JSON tokens and binary messages using the type info the registry returns for a
 * message type id. It also serves as the client's marshaller provider, which passes byte arrays
 * through unchanged, so the real encoding happens here and not in the transport.
 */
using System.IO;
using BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient.MessageDescriptorTypes.ProtoTypeInfo;
using Newtonsoft.Json.Linq;
using Plexus.Interop;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.GenericClient
{
    internal class MessageEncoder : IMessageEncoder, IMarshallerProvider
    {
        private PlexusRegistry _plexusRegistry;

        public MessageEncoder(PlexusRegistry plexusRegistry)
        {
            _plexusRegistry = plexusRegistry;
        }

        public byte[] EncodeMessage(JToken data, string typeId)
        {
            IProtoTypeInfo protoTypeInfo = _plexusRegistry.GetTypeInfo(typeId);

            using (var context = new EncodeContext())
            {
                // The type info writes the token into the context, and `ToArray` copies the result
                // out before the `using` block disposes the context.
                protoTypeInfo.Encode(data, context);
                return context.ToArray();
            }
        }

        public JToken DecodeMessage(byte[] data, string typeId, bool includeEmptyObjects)
        {
            IProtoTypeInfo protoTypeInfo = _plexusRegistry.GetTypeInfo(typeId);

            // `includeEmptyObjects` goes into the context so the type info can decide whether
            // empty nested messages appear in the output.
            using (var context = new DecodeContext(data, includeEmptyObjects))
            {
                return protoTypeInfo.Decode(context);
            }
        }

        public IMarshaller<T> GetMarshaller<T>()
        {
            // Any other type argument throws `InvalidOperationException`. This check is what makes
            // the `(byte[])(object)` and `(T)(object)` casts in `ByteMarshaller` valid.
            if (typeof(T) != typeof(byte[]))
            {
                throw new System.InvalidOperationException("Only byte[] messages supported");
            }

            return new ByteMarshaller<T>();
        }

        private sealed class ByteMarshaller<T> : IMarshaller<T>
        {
            public void Encode(T obj, Stream stream)
            {
                var bytes = (byte[])(object)obj;
                // The whole array is written as is, with no length prefix or framing added.
                stream.Write(bytes, 0, bytes.Length);
            }

            public T Decode(Stream stream)
            {
                using (var ms = new MemoryStream())
                {
                    // Reads the source stream to its end, so the decoded array is everything left
                    // in the stream.
                    stream.CopyTo(ms);
                    return (T)(object)ms.ToArray();
                }
            }

            /// <summary>
            /// The same fixed id is used for every payload, because these marshallers do not know
            /// which message type they carry.
            /// </summary>
            public string MessageId { get; } = "UNKNOWN";
        }
    }
}
