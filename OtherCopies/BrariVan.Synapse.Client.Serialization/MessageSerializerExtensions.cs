/*
 * Adapts a stream-based IMessageSerializer to byte arrays and generic type arguments. Each helper
 * wraps the bytes in a MemoryStream and passes an explicit Type to the serializer's own Serialize
 * or Deserialize.
 */
using System;
using System.IO;
namespace BrariVan.Synapse.Client.Serialization
{
	internal static class MessageSerializerExtensions
	{
		public static byte[] Serialize(this IMessageSerializer serializer, Type type, object obj)
		{
			using (MemoryStream memoryStream = new MemoryStream())
			{
				serializer.Serialize(type, obj, memoryStream);
				// ToArray copies out the written bytes before the using block disposes the stream.
				return memoryStream.ToArray();
			}
		}
		public static void Serialize(this IMessageSerializer serializer, object obj, Stream stream)
		{
			// Uses the runtime type, so a derived instance is written as itself. A null obj throws
			// NullReferenceException here.
			serializer.Serialize(obj.GetType(), obj, stream);
		}
		public static byte[] Serialize<TIn>(this IMessageSerializer serializer, TIn obj)
		{
			// Passes the static type TIn, unlike the overload above, which uses obj.GetType().
			return MessageSerializerExtensions.Serialize(serializer, typeof(TIn), obj);
		}
		public static object Deserialize(this IMessageSerializer serializer, Type type, byte[] bytes)
		{
			object result;
			using (MemoryStream memoryStream = new MemoryStream(bytes))
			{
				result = serializer.Deserialize(type, memoryStream);
			}
			return result;
		}
		public static T Deserialize<T>(this IMessageSerializer serializer, byte[] bytes)
		{
			T result;
			using (MemoryStream memoryStream = new MemoryStream(bytes))
			{
				// A result of another type throws InvalidCastException. For a value-type T, a null
				// result throws NullReferenceException.
				result = (T)((object)serializer.Deserialize(typeof(T), memoryStream));
			}
			return result;
		}
		public static T Deserialize<T>(this IMessageSerializer serializer, Stream stream)
		{
			return (T)((object)serializer.Deserialize(typeof(T), stream));
		}
	}
}
