namespace BrariVan.Synapse.Messaging.ProtocolV1
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using DB.ProtoBuf;
	using DB.ProtoBuf.Common;
	/// <summary>
	/// Implementation of CredentialMessage for Synapse.Messaging.ProtocolV1.
	/// </summary>
	[global::System.Serializable, global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage, global::DB.ProtoBuf.ProtoContract(Name=@"CredentialMessage")]
	internal class CredentialMessage : DB.ProtoBuf.IExtensible
	{
		private ApplicationReferenceMessage _Application;
		/// <summary>
		/// Field 1 is required. Application is a nested message and is compared by its own Equals.
		/// </summary>
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Application", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public ApplicationReferenceMessage Application
		{
			get { return _Application; }
			set { _Application = value; }
		}
		private bool _IsMultiMachine;
		/// <summary>
		/// Field 2 is optional and marked obsolete. With a default of false it is normally not
		/// written when false, yet it still takes part in equality.
		/// </summary>
		[DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name=@"IsMultiMachine", DataFormat = global::DB.ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(false), global::System.ObsoleteAttribute()]
		public bool IsMultiMachine
		{
			get { return _IsMultiMachine; }
			set { _IsMultiMachine = value; }
		}
		/// <summary>
		/// Starts as an empty string to match DefaultValue(""), so an instance ID that was never
		/// set is normally left off the wire.
		/// </summary>
		private string _ApplicationInstanceId = "";
		[global::DB.ProtoBuf.ProtoMember(3, IsRequired = false, Name=@"ApplicationInstanceId", DataFormat = global::DB.ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
		public string ApplicationInstanceId
		{
			get { return _ApplicationInstanceId; }
			set { _ApplicationInstanceId = value; }
		}
		/// <summary>Determines whether the specified System.Object is equal to the current CredentialMessage.</summary>
		/// <param name="obj">The System.Object to compare with the current CredentialMessage.</param>
		/// <returns>true if the specified System.Object is equal to the current CredentialMessage; otherwise, false.</returns>
		/// <rank>1</rank>
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (this == obj) return true;
			// An exact type match is required; a derived type never compares equal.
			if (obj.GetType() != typeof(CredentialMessage)) return false;
			return Equals((CredentialMessage)obj);
		}

		/// <summary>Determines whether the specified Synapse.Messaging.ProtocolV1.CredentialMessage is equal to the current CredentialMessage.</summary>
		/// <param name="other">The Synapse.Messaging.ProtocolV1.CredentialMessage to compare with the current CredentialMessage.</param>
		/// <returns>true if the specified Synapse.Messaging.ProtocolV1.CredentialMessage is equal to the current CredentialMessage; otherwise, false.</returns>
		/// <rank>1</rank>
		public bool Equals(CredentialMessage other)
		{
			if (other == null) return false;
			if (this == other) return true;
			// All three fields must match, including the obsolete IsMultiMachine flag.
			if (!object.Equals(other._Application, _Application)) return false;
			if (!other._IsMultiMachine.Equals(_IsMultiMachine)) return false;
			if (!object.Equals(other._ApplicationInstanceId, _ApplicationInstanceId)) return false;
			return true;
		}

		/// <summary>Gets the hash code for this instance.</summary>
		/// <returns>A 32-bit signed integer hash code.</returns>
		[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		public override int GetHashCode()
		{
			// The hash combines the same three fields, in the same order that Equals compares
			// them.
			return HashCodeHelper.Combine(HashCodeHelper.Combine(HashCodeHelper.GetHashCode<ApplicationReferenceMessage>(_Application), HashCodeHelper.GetHashCode<bool>(_IsMultiMachine)), HashCodeHelper.GetHashCode<string>(_ApplicationInstanceId));
		}

		IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
	}
}
