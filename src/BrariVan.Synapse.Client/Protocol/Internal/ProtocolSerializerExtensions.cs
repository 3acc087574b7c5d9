/*
 * Typed form of Deserialize that casts the object result to T, which throws InvalidCastException
 * when the result has another type.
 */
namespace BrariVan.Synapse.Client.Protocol.Internal
{
    internal static class ProtocolSerializerExtensions
    {
        public static T Deserialize<T>(this IProtocolSerializer protocolSerializer, byte[] buffer)
        {
            return (T)protocolSerializer.Deserialize(buffer, typeof(T));
        }
    }
}
