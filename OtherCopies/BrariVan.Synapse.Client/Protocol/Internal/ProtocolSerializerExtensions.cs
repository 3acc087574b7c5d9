/*
 * Gives callers a typed Deserialize that casts the untyped result to T.
 */
namespace BrariVan.Synapse.Client.Protocol.Internal
{
	internal static class ProtocolSerializerExtensions
	{
		public static T Deserialize<T>(this IProtocolSerializer protocolSerializer, byte[] buffer)
		{
			return (T) protocolSerializer.Deserialize(buffer, typeof (T));
		}
	}
}
