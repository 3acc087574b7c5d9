// Stand-in for the maker's protobuf serializer DB.ProtoBuf: the extension-object plumbing that every
// generated message carries (IExtensible.GetExtensionObject hands on to Extensible.GetExtensionObject).
namespace DB.ProtoBuf
{
    public interface IExtension
    {
    }

    public interface IExtensible
    {
        IExtension GetExtensionObject(bool createIfMissing);
    }

    public static class Extensible
    {
        /// <summary>Returns the message's extension object, creating it on first request when asked to.</summary>
        public static IExtension GetExtensionObject(ref IExtension extensionObject, bool createIfMissing)
        {
            if (createIfMissing && extensionObject == null)
            {
                extensionObject = new BufferExtension();
            }
            return extensionObject;
        }

        private sealed class BufferExtension : IExtension
        {
        }
    }
}
