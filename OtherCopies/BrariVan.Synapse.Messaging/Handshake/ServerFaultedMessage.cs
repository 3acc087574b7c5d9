/*
 * Carries the server's error text as the single required string field of a protocol buffer
 * contract, with value equality on that text.
 */
using System;
using DB.ProtoBuf;
using DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.Handshake
{
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"ServerFaultedMessage")]
  [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class ServerFaultedMessage : global::DB.ProtoBuf.IExtensible {
    /// <summary>
    /// Null until assigned, because the field has no initializer.
    /// </summary>
    private string _Error;

    public ServerFaultedMessage() {}

    /// <summary>
    /// Field number 1, marked required.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Error", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public string Error
    {
      get { return _Error; }
      set { _Error = value; }
    }

    /// <summary>
    /// Exact runtime-type match first, so subclass instances never compare equal.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj == null){ return false; }
      if (object.ReferenceEquals(this, obj)){ return true; }
      var t = obj.GetType();
      if (t != typeof(global::BrariVan.Synapse.Messaging.Handshake.ServerFaultedMessage)) { return false; }
      return Equals((global::BrariVan.Synapse.Messaging.Handshake.ServerFaultedMessage)obj);
    }

    public bool Equals(global::BrariVan.Synapse.Messaging.Handshake.ServerFaultedMessage other)
    {
      if (other == null){ return false; }
      if (object.ReferenceEquals(this, other)){ return true;}
      // object.Equals on the two strings compares their contents and treats two nulls as equal.
      return (object.Equals(other._Error, this._Error));
    }
    
    /// <summary>
    /// Hashes only Error, the one field that Equals looks at.
    /// </summary>
    public override int GetHashCode()
    {
      return HashCodeHelper.GetHashCode(_Error);
    }

        /// <summary>
        /// Passes extensionObject by ref to Extensible.GetExtensionObject.
        /// </summary>
        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        private DB.ProtoBuf.IExtension extensionObject;
  }
}
