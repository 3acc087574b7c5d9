/*
 * Describes a failure as a required reason text, an optional stack trace and a FaultType category
 * that defaults to InternalError. Equality is value-based over those three fields. Undeclared wire
 * fields kept in the extension object are ignored by both Equals and GetHashCode.
 */
using global::System;
using global::System.Collections.Generic;
using global::DB.ProtoBuf;
using global::DB.ProtoBuf.Common;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{

    [global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name="FaultMessage")]
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal class FaultMessage : global::DB.ProtoBuf.IExtensible
    {
  		/// <summary>
  		/// No initializer, so Reason is null on a new instance until assigned, unlike StackTrace;
  		/// object.Equals treats two null reasons as equal.
  		/// </summary>
  		private string _Reason;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(1, IsRequired = true, Name="Reason", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
  		public string Reason
  		{
  			get { return this._Reason; }
  			set { this._Reason = value; }
  		}


  		/// <summary>
  		/// The initializer equals the DefaultValue, so a new fault and one never given a stack
  		/// trace both hold the empty string.
  		/// </summary>
  		private string _StackTrace = "";
  		[global::DB.ProtoBuf.ProtoMemberAttribute(2, IsRequired = false, Name="StackTrace", DataFormat = global::DB.ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
  		public string StackTrace
  		{
  			get { return this._StackTrace; }
  			set { this._StackTrace = value; }
  		}


  		/// <summary>
  		/// Initializer and DefaultValue both name InternalError, so a fault built without setting
  		/// Type reports InternalError; change both together or they drift apart.
  		/// </summary>
  		private FaultType _Type = FaultType.InternalError;
  		[global::DB.ProtoBuf.ProtoMemberAttribute(3, IsRequired = false, Name="Type", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag), global::System.ComponentModel.DefaultValue(FaultType.InternalError)]
  		public FaultType Type
  		{
  			get { return this._Type; }
  			set { this._Type = value; }
  		}


        private global::DB.ProtoBuf.IExtension extensionObject;
	
		public FaultMessage() {}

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

            if (obj.GetType() != typeof(FaultMessage))
            {
                return false;
            }

            return this.Equals((FaultMessage) obj);
        }

        public bool Equals(FaultMessage other)
        {
            if (other == null)
            {
                return false;
            }

            if (object.ReferenceEquals(this, other))
            {
                return true;
            }

            // Strings compare by content through object.Equals, and the enum compares with ==.
            return object.Equals(other._Reason, this._Reason) && object.Equals(other._StackTrace, this._StackTrace) && other._Type == this._Type;
        }

        public override int GetHashCode()
        {
            return HashCodeHelper.Combine(HashCodeHelper.Combine(HashCodeHelper.GetHashCode(this._Reason), HashCodeHelper.GetHashCode(this._StackTrace)), HashCodeHelper.GetHashCode(this._Type));
        }
        
        #region Implementation of IExtensible<FaultMessage>
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref this.extensionObject, createIfMissing);
         }
		#endregion
    }
}
