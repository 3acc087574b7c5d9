/*
 * Reports a failure with a required reason text, an optional stack trace that defaults to an empty
 * string, and a FaultType that defaults to InternalError. All three fields take part in equality
 * and hashing, so two faults with the same reason but different stack traces are not equal.
 */
using System.Diagnostics.CodeAnalysis;
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
	[ProtoContract(Name=@"FaultMessage")]
	[global::System.Serializable, ExcludeFromCodeCoverage]
	internal class FaultMessage : global::DB.ProtoBuf.IExtensible
	{
		/// <summary>
		/// Required but with no initializer, so Reason is null until set.
		/// </summary>
		private string _Reason;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Reason", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public string Reason
		{
			get { return _Reason; }
			set { _Reason = value; }
		}
		/// <summary>
		/// The empty-string default keeps StackTrace non-null when a message omits it.
		/// </summary>
		private string _StackTrace = "";
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"StackTrace", DataFormat = global::DB.ProtoBuf.DataFormat.Default), System.ComponentModel.DefaultValue("")]
		public string StackTrace
		{
			get { return _StackTrace; }
			set { _StackTrace = value; }
		}
		/// <summary>
		/// A fault built without setting Type reports InternalError, the same value that
		/// DefaultValue declares.
		/// </summary>
		private FaultType _Type = FaultType.InternalError;
		[global::DB.ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"Type", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement), System.ComponentModel.DefaultValue(FaultType.InternalError)]
        public FaultType Type
		{
			get { return _Type; }
			set { _Type = value; }
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != typeof (FaultMessage)) return false;
			return Equals((FaultMessage) obj);
		}

		public bool Equals(FaultMessage other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			// Strings compare ordinally and case-sensitively, and Type is compared by enum value.
			return Equals(other._Reason, _Reason) && Equals(other._StackTrace, _StackTrace) && other._Type == _Type;
		}

		public override int GetHashCode()
		{
			return DB.ProtoBuf.Common.HashCodeHelper.Combine(
                DB.ProtoBuf.Common.HashCodeHelper.Combine(
                    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<string>(_Reason),
				    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<string>(_StackTrace)),
				    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<FaultType>(_Type));
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
}
