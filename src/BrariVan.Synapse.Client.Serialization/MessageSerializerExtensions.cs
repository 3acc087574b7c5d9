/*
 * Wraps the stream-based serializer for byte arrays and type inference. The byte-array forms
 * create and dispose their own MemoryStream; the Stream forms pass the caller's stream through.
 */
using System.IO;

namespace BrariVan.Synapse.Client.Serialization {

    public static class MessageSerializerExtensions {

        public static byte[] Serialize(this IMessageSerializer serializer, System.Type type, object obj) {
            using (var stream = new MemoryStream()) {
                serializer.Serialize(type, obj, stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Uses the runtime type, so a derived instance is written as itself; a null obj throws
        /// NullReferenceException here.
        /// </summary>
        public static void Serialize(this IMessageSerializer serializer, object obj, Stream stream) {
            serializer.Serialize(obj.GetType(), obj, stream);
        }

        /// <summary>
        /// Uses the compile-time TIn, not obj's runtime type as above.
        /// </summary>
        public static byte[] Serialize<TIn>(this IMessageSerializer serializer, TIn obj) {
            return Serialize(serializer, typeof(TIn), obj);
        }

        public static object Deserialize(this IMessageSerializer serializer, System.Type type, byte[] bytes) {
            using (var stream = new MemoryStream(bytes)) {
                return serializer.Deserialize(type, stream);
            }
        }

        public static T Deserialize<T>(this IMessageSerializer serializer, byte[] bytes) {
            using (var stream = new MemoryStream(bytes)) {
                // The cast throws InvalidCastException on a mismatched result, and unboxing null
                // into a value-type T throws NullReferenceException.
                return (T) serializer.Deserialize(typeof(T), stream);
            }
        }

        /// <summary>
        /// Does not dispose the stream itself.
        /// </summary>
        public static T Deserialize<T>(this IMessageSerializer serializer, Stream stream) {
            return (T) serializer.Deserialize(typeof(T), stream);
        }

    }

}
