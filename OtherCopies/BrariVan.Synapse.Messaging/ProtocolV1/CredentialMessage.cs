/*
 * Describes the connecting application as a protocol buffer contract. It holds a required
 * Application reference, an obsolete optional IsMultiMachine flag and an optional
 * ApplicationInstanceId, all compared by value.
 */
using System;
using DB.ProtoBuf;
using DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
  [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"CredentialMessage")]
  [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
  internal class CredentialMessage : global::DB.ProtoBuf.IExtensible {
    /// <summary>
    /// Starts as an empty string so that it agrees with the DefaultValue("") declared on its
    /// property.
    /// </summary>
    private string _ApplicationInstanceId = "";
    
    private BrariVan.Synapse.Messaging.ProtocolV1.ApplicationReferenceMessage _Application;
    
    private bool _IsMultiMachine;

    public CredentialMessage() {}

    /// <summary>
    /// Field 1 is the only required member. It stays null until assigned.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Application", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    public BrariVan.Synapse.Messaging.ProtocolV1.ApplicationReferenceMessage Application
    {
      get { return _Application; }
      set { _Application = value; }
    }

    /// <summary>
    /// Marked Obsolete but still declared as field 2, so it remains part of the contract and of
    /// Equals. Its default is false.
    /// </summary>
    [global::System.ComponentModel.DefaultValue(default(bool))]
    [global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"IsMultiMachine", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
    [System.ObsoleteAttribute]
    public bool IsMultiMachine
    {
      get { return _IsMultiMachine; }
      set { _IsMultiMachine = value; }
    }

    /// <summary>
    /// Optional field 3, whose DefaultValue attribute records the empty string as its default.
    /// </summary>
    [global::DB.ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"ApplicationInstanceId", DataFormat = global::DB.ProtoBuf.DataFormat.Default), System.ComponentModel.DefaultValue("")]
    public string ApplicationInstanceId
    {
      get { return _ApplicationInstanceId; }
      set { _ApplicationInstanceId = value; }
    }

    public override bool Equals(object obj)
    {
      if (obj == null){ return false; }
      if (object.ReferenceEquals(this, obj)){ return true; }
      // Exact runtime-type match first, so a subclass instance never equals this one.
      var t = obj.GetType();
      if (t != typeof(global::BrariVan.Synapse.Messaging.ProtocolV1.CredentialMessage)) { return false; }
      return Equals((global::BrariVan.Synapse.Messaging.ProtocolV1.CredentialMessage)obj);
    }

    public bool Equals(global::BrariVan.Synapse.Messaging.ProtocolV1.CredentialMessage other)
    {
      if (other == null){ return false; }
      if (object.ReferenceEquals(this, other)){ return true;}
      // Compares Application with object.Equals, so the result relies on
      // ApplicationReferenceMessage's own Equals. The obsolete flag also counts.
      return (object.Equals(other._Application, this._Application) && other._IsMultiMachine == this._IsMultiMachine &&
        object.Equals(other._ApplicationInstanceId, this._ApplicationInstanceId));
    }

    /// <summary>
    /// Nests two Combine calls to fold the three fields in the same order that Equals checks them.
    /// </summary>
    public override int GetHashCode()
    {
      return HashCodeHelper.Combine(
        HashCodeHelper.Combine(
        HashCodeHelper.GetHashCode(_Application),
        HashCodeHelper.GetHashCode(_IsMultiMachine)),
        HashCodeHelper.GetHashCode(_ApplicationInstanceId));
    }

        /// <summary>
        /// Passes extensionObject by ref to Extensible.GetExtensionObject.
        /// </summary>
        global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
            => DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
        private DB.ProtoBuf.IExtension extensionObject;
  }
}
