/*
 * Protobuf contract holding one required error string, with value equality on that string and a
 * matching hash code. The client handshake handler checks only for the version-accepted payload
 * type at that step. An envelope of this type arriving there therefore ends in a ProtocolException
 * that names the unexpected type.
 */
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.Handshake
{
  /// <summary>
  /// A message sent by the server instead of VersionAcceptedMessage if the server failed to accept the client connection.
  /// </summary>  
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"ServerFaultedMessage")]
  [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal  class ServerFaultedMessage : global::DB.ProtoBuf.IExtensible
  {
    public ServerFaultedMessage() {}

    private string _Error;
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Error", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public string Error
    {
      get { return _Error; }
      set { _Error = value; }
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
      if (obj.GetType() != typeof(ServerFaultedMessage))
      {
        return false;
      }
      return Equals((ServerFaultedMessage) obj);
    }

    public bool Equals(ServerFaultedMessage other)
    {
      if (other == null)
      {
        return false;
      }
      if (object.ReferenceEquals(this, other))
      {
        return true;
      }
      // The static object.Equals treats two null errors as equal; otherwise it uses string
      // equality, which is ordinal and case-sensitive.
      return Equals(other._Error, _Error);
    }

    public override int GetHashCode()
    {
      return global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Error);
    }

    global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
    { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
    private global::DB.ProtoBuf.IExtension extensionObject;
  }
}
