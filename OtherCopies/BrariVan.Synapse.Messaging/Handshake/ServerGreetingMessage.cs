/*
 * Holds the server's version string as field 1 of a protocol buffer contract, with value equality
 * on that string.
 */
using System;
using DB.ProtoBuf;
using DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.Handshake
{
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"ServerGreetingMessage")]
  [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class ServerGreetingMessage : global::DB.ProtoBuf.IExtensible {
    /// <summary>
    /// Null until assigned, because the field has no initializer.
    /// </summary>
    private string _ServerVersion;

    public ServerGreetingMessage() {}

    /// <summary>
    /// Field number 1, marked required.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"ServerVersion", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public string ServerVersion
    {
      get { return _ServerVersion; }
      set { _ServerVersion = value; }
    }

    /// <summary>
    /// Exact runtime-type match first, so subclass instances never compare equal.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (obj == null){ return false; }
      if (object.ReferenceEquals(this, obj)){ return true; }
      var t = obj.GetType();
      if (t != typeof(global::BrariVan.Synapse.Messaging.Handshake.ServerGreetingMessage)) { return false; }
      return Equals((global::BrariVan.Synapse.Messaging.Handshake.ServerGreetingMessage)obj);
    }

    public bool Equals(global::BrariVan.Synapse.Messaging.Handshake.ServerGreetingMessage other)
    {
      if (other == null){ return false; }
      if (object.ReferenceEquals(this, other)){ return true;}
      // object.Equals on the strings compares their contents, and two nulls count as equal.
      return (object.Equals(other._ServerVersion, this._ServerVersion));
    }
    
    /// <summary>
    /// Hashes only ServerVersion, the one field that Equals compares.
    /// </summary>
    public override int GetHashCode()
    {
      return HashCodeHelper.GetHashCode(_ServerVersion);
    }

        /// <summary>
        /// Passes extensionObject by ref to Extensible.GetExtensionObject.
        /// </summary>
        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        private DB.ProtoBuf.IExtension extensionObject;
  }
}
