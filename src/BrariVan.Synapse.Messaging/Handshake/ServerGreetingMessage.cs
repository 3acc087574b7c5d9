/*
 * Protobuf contract for the server's first handshake message, carrying one required server version
 * string. The client handshake handler checks only the envelope's payload type for this step and
 * does not read these bytes. So ServerVersion does not affect the client's request for version 1.
 */
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.Handshake
{
  /// <summary>
  /// The first message from the server to the client after successful connection was established.
  /// </summary>
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"ServerGreetingMessage")]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal  class ServerGreetingMessage : global::DB.ProtoBuf.IExtensible
  {
    public ServerGreetingMessage() {}

    private string _ServerVersion;
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"ServerVersion", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public string ServerVersion
    {
      get { return _ServerVersion; }
      set { _ServerVersion = value; }
    }
    public override bool Equals(object obj)
    {
      if (obj == null)
      {
        return false;
      }
      if (object.ReferenceEquals(this, obj))
      {
        return true;
      }
      if (obj.GetType() != typeof(ServerGreetingMessage))
      {
        return false;
      }
      return Equals((ServerGreetingMessage) obj);
    }

    public bool Equals(ServerGreetingMessage other)
    {
      if (other == null)
      {
        return false;
      }
      if (object.ReferenceEquals(this, other))
      {
        return true;
      }
      // The static object.Equals makes two null versions equal; otherwise the strings are compared
      // ordinally.
      return Equals(other._ServerVersion, _ServerVersion);
    }

    public override int GetHashCode()
    {
      return global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_ServerVersion);
    }

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    private global::DB.ProtoBuf.IExtension extensionObject;
  }
}
