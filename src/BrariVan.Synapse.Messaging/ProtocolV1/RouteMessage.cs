/*
 * Defines protobuf contracts for the version 1 protocol. Two streaming-subscription messages
 * implement IProtocolMessage; each reports a fixed PayloadMessageType and carries no contract
 * members. BrokerReference names a broker by required id and optional machine name. RouteMessage
 * pairs an application instance message with an action reference message. Only BrokerReference and
 * RouteMessage define value equality; the two streaming messages keep reference equality.
 */
using System;
using DB.ProtoBuf;

using BrariVan.Synapse.Messaging.ProtocolV1;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
	#region streaming subscription messages


	/// <summary>
	/// MessageType is computed rather than stored and has no ProtoMember attribute, so it is not a
	/// contract member. It always returns StreamingSubscriptionMessageType, so the class itself
	/// decides the value the IProtocolMessage interface sees.
	/// </summary>
	[global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"StreamingSubscriptionMessage")]
	[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal class StreamingSubscriptionMessage : Server.Protocol.V1.IProtocolMessage, global::DB.ProtoBuf.IExtensible
	{
		public PayloadMessageType MessageType
		{
			get { return PayloadMessageType.StreamingSubscriptionMessageType; }
		}

		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); } 
	}

	/// <summary>
	/// Has the same shape as StreamingSubscriptionMessage but returns
	/// StreamingSubscriptionReadyMessageType. It has no Equals override, so two instances are equal
	/// only if they are the same object.
	/// </summary>
	[global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"StreamingSubscriptionReadyMessage")]
	[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal class StreamingSubscriptionReadyMessage : Server.Protocol.V1.IProtocolMessage, global::DB.ProtoBuf.IExtensible
	{
		public PayloadMessageType MessageType
		{
			get { return PayloadMessageType.StreamingSubscriptionReadyMessageType; }
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); } 
	}

	#endregion

	/// <summary>
	/// Id is required at field 1. MachineName is optional and starts as an empty string that
	/// matches its DefaultValue.
	/// </summary>
	[global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"BrokerReference")]
	internal class BrokerReference : global::DB.ProtoBuf.IExtensible
	{
		private global::DB.ProtoBuf.Common.Guid _Id;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"Id", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public global::DB.ProtoBuf.Common.Guid Id
		{
			get { return _Id; }
			set { _Id = value; }
		}

		/// <summary>
		/// The initializer keeps MachineName non-null until something assigns null, which matters
		/// because an empty name and a null name compare unequal.
		/// </summary>
		private string _MachineName = @"";
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"MachineName", DataFormat = global::DB.ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(@"")]
		public string MachineName
		{
			get { return _MachineName; }
			set { _MachineName = value; }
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
			if (obj.GetType() != typeof (BrokerReference))
			{
				return false;
			}
			return Equals((BrokerReference) obj);
		}

		public bool Equals(BrokerReference other)
		{
			if (other == null)
			{
				return false;
			}
			if (object.ReferenceEquals(this, other))
			{
				return true;
			}
			// The id and machine name must both match. The strings compare ordinally, so the same
			// broker id paired with differently cased machine names gives two unequal references.
			return object.Equals(other._Id, this._Id) && object.Equals(other._MachineName, this._MachineName);
		}

		public override int GetHashCode()
		{
			return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Id), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_MachineName));
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); } 
	}

	/// <summary>
	/// Both members are required nested messages, so the contract expects every frame to carry an
	/// application instance and an action reference.
	/// </summary>
	[global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"RouteMessage")]
	[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal class RouteMessage : global::DB.ProtoBuf.IExtensible
	{
		private ApplicationInstanceMessage _Application;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"Application", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public ApplicationInstanceMessage Application
		{
			get { return _Application; }
			set { _Application = value; }
		}

		private ActionReferenceMessage _ActionReference;
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"ActionReference", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public ActionReferenceMessage ActionReference
		{
			get { return _ActionReference; }
			set { _ActionReference = value; }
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
			if (obj.GetType() != typeof (RouteMessage))
			{
				return false;
			}
			return Equals((RouteMessage) obj);
		}

		public bool Equals(RouteMessage other)
		{
			if (other == null)
			{
				return false;
			}
			if (object.ReferenceEquals(this, other))
			{
				return true;
			}
			// Delegates through object.Equals to whatever Equals ApplicationInstanceMessage and
			// ActionReferenceMessage define. Two nulls count as equal, and the comparison is only
			// as deep as those types' own equality.
			return object.Equals(other._Application, this._Application) && object.Equals(other._ActionReference, this._ActionReference);
		}

		public override int GetHashCode()
		{
			// Combines the hashes of the two nested messages in the same order Equals compares
			// them.
			return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Application), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_ActionReference));
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); } 
	}
}   
