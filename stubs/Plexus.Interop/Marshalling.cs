// Stand-in for the Plexus interop client library: message marshalling. The default provider
// handles Google.Protobuf messages (found by reflection, so this stand-in needs no package) and
// passes byte[] through.
using System;
using System.IO;
using System.Reflection;

namespace Plexus.Interop
{
    public interface IMarshaller<T>
    {
        string MessageId { get; }
        void Encode(T obj, Stream stream);
        T Decode(Stream stream);
    }

    public interface IMarshallerProvider
    {
        IMarshaller<T> GetMarshaller<T>();
    }

    internal static class MarshallerExtensions
    {
        public static byte[] EncodeToBytes<T>(this IMarshaller<T> marshaller, T obj)
        {
            using (var stream = new MemoryStream())
            {
                marshaller.Encode(obj, stream);
                return stream.ToArray();
            }
        }

        public static T DecodeFromBytes<T>(this IMarshaller<T> marshaller, byte[] bytes)
        {
            using (var stream = new MemoryStream(bytes ?? new byte[0]))
            {
                return marshaller.Decode(stream);
            }
        }
    }

    internal sealed class ProtobufMarshallerProvider : IMarshallerProvider
    {
        public static readonly ProtobufMarshallerProvider Instance = new ProtobufMarshallerProvider();

        public IMarshaller<T> GetMarshaller<T>() => new Marshaller<T>();

        private sealed class Marshaller<T> : IMarshaller<T>
        {
            private static readonly Type MessageInterface = typeof(T).GetInterface("Google.Protobuf.IMessage");

            public string MessageId => typeof(T).FullName;

            public void Encode(T obj, Stream stream)
            {
                if (obj is byte[] bytes)
                {
                    stream.Write(bytes, 0, bytes.Length);
                    return;
                }
                if (MessageInterface == null)
                {
                    throw new InvalidOperationException($"{typeof(T)} is not a protobuf message");
                }
                var writeTo = MessageInterface.Assembly.GetType("Google.Protobuf.MessageExtensions")
                    .GetMethod("WriteTo", new[] { MessageInterface, typeof(Stream) });
                Invoke(writeTo, null, obj, stream);
            }

            public T Decode(Stream stream)
            {
                if (typeof(T) == typeof(byte[]))
                {
                    var copy = new MemoryStream();
                    stream.CopyTo(copy);
                    return (T)(object)copy.ToArray();
                }
                var parserProperty = typeof(T).GetProperty("Parser", BindingFlags.Public | BindingFlags.Static);
                if (MessageInterface == null || parserProperty == null)
                {
                    throw new InvalidOperationException($"{typeof(T)} is not a protobuf message");
                }
                var parser = parserProperty.GetValue(null);
                var parseFrom = parser.GetType().GetMethod("ParseFrom", new[] { typeof(Stream) });
                return (T)Invoke(parseFrom, parser, stream);
            }

            private static object Invoke(MethodInfo method, object target, params object[] args)
            {
                try
                {
                    return method.Invoke(target, args);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    throw e.InnerException;
                }
            }
        }
    }
}
