/*
 * Describes the data exchanged between brokers on different machines. BrokerInfo holds a broker
 * id, machine name, version, discovery message kind and the list of applications connected to it.
 * Reference names one endpoint by broker id plus optional namespace, name, version, instance and
 * machine name. MultiMachineMessageHeader pairs a source and target Reference with an id, and
 * MultiMachineMessage is the outer frame. In that frame only MessageType is required; Info,
 * Header, Message bytes and Id are optional. Equality follows the nesting: comparing two frames
 * calls BrokerInfo and header equality, which in turn compare each Reference field by field.
 */
using System.Collections.Generic;
using BrariVan.Synapse.Serialization;
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.MultiMachine
{
	/// <summary>
	/// Four of its five members are required. ConnectedApps is a repeated field that may be empty.
	/// </summary>
	[System.Serializable]
	[ProtoContract(Name = @"BrokerInfo")]
	internal class BrokerInfo : IExtensible
	{
		private global::DB.ProtoBuf.Common.Guid _BrokerId;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"BrokerId", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public global::DB.ProtoBuf.Common.Guid BrokerId
		{
			get { return _BrokerId; }
			set { _BrokerId = value; }
		}
		private string _MachineName;
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"MachineName", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public string MachineName
		{
			get { return _MachineName; }
			set { _MachineName = value; }
		}
		/// <summary>
		/// Readonly and created with the object, so ConnectedApps is never null. There is no
		/// setter, so anything that fills the list, the serializer included, must add to this
		/// instance rather than replace it.
		/// </summary>
		private readonly global::System.Collections.Generic.List<Reference> _ConnectedApps = new global::System.Collections.Generic.List<Reference>();
		[global::DB.ProtoBuf.ProtoMember(3, Name = @"ConnectedApps", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public global::System.Collections.Generic.List<Reference> ConnectedApps
		{
			get { return _ConnectedApps; }
		}

		/// <summary>
		/// Required and ZigZag-encoded, so a negative version still takes only a few bytes.
		/// </summary>
		private int _Version;
		[global::DB.ProtoBuf.ProtoMember(4, IsRequired = true, Name = @"Version", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag)]
		public int Version
		{
			get { return _Version; }
			set { _Version = value; }
		}
		private DiscoveryMessageType _MessageType;
		[global::DB.ProtoBuf.ProtoMember(5, IsRequired = true, Name = @"MessageType", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag)]
		public DiscoveryMessageType MessageType
		{
			get { return _MessageType; }
			set { _MessageType = value; }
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
			if (obj.GetType() != typeof (BrokerInfo))
			{
				return false;
			}
			return Equals((BrokerInfo) obj);
		}

		/// <summary>
		/// All five fields must match. The list goes through SequenceEqualHelper.SequentialCompare
		/// instead of reference equality, so a separately deserialized copy with the same items can
		/// compare equal.
		/// </summary>
		public bool Equals(BrokerInfo other)
		{
			if (other == null)
			{
				return false;
			}
			if (object.ReferenceEquals(this, other))
			{
				return true;
			}
			return object.Equals(other._BrokerId, this._BrokerId) && object.Equals(other._MachineName, this._MachineName) && global::DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other._ConnectedApps, _ConnectedApps) && other._Version == this._Version && other._MessageType == this._MessageType;
		}

		/// <summary>
		/// The nested Combine calls fold the fields left to right: BrokerId with MachineName, then
		/// the list hash, then Version, then MessageType. Reordering them changes the hash values
		/// but not which instances are equal.
		/// </summary>
		public override int GetHashCode()
		{
			return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_BrokerId), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_MachineName)), global::DB.ProtoBuf.Common.HashCodeHelper.GetCollectionHashCode(_ConnectedApps)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Version)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_MessageType));
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); } 
	}


	/// <summary>
	/// Only BrokerId is required. The other five fields are optional, and their initializers equal
	/// their DefaultValue attributes. So a fresh instance and one read from a frame that omitted
	/// those fields both hold empty strings and zeros.
	/// </summary>
	[global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"Reference")]
	internal class Reference : global::DB.ProtoBuf.IExtensible
	{
		private global::DB.ProtoBuf.Common.Guid _BrokerId;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"BrokerId", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public global::DB.ProtoBuf.Common.Guid BrokerId
		{
			get { return _BrokerId; }
			set { _BrokerId = value; }
		}
		private string _Namespace = "";
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"Namespace", DataFormat = global::DB.ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
		public string Namespace
		{
			get { return _Namespace; }
			set { _Namespace = value; }
		}
		private string _Name = "";
		[global::DB.ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"Name", DataFormat = global::DB.ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue("")]
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		private int _Version = default(int);
		[global::DB.ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"Version", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag), global::System.ComponentModel.DefaultValue(default(int))]
		public int Version
		{
			get { return _Version; }
			set { _Version = value; }
		}
		private int _Instance = default(int);
		/// <summary>
		/// Optional and ZigZag-encoded; it defaults to 0 when the field is absent.
		/// </summary>
		[global::DB.ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"Instance", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag), global::System.ComponentModel.DefaultValue(default(int))]
		public int Instance
		{
			get { return _Instance; }
			set { _Instance = value; }
		}
		private string _MachineName = @"";
		[global::DB.ProtoBuf.ProtoMember(6, IsRequired = false, Name = @"MachineName", DataFormat = global::DB.ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(@"")]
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
			if (obj.GetType() != typeof (Reference))
			{
				return false;
			}
			return Equals((Reference) obj);
		}

		/// <summary>
		/// Compares all six fields, so two references with the same broker, namespace and name but
		/// a different Instance or MachineName are unequal. Strings compare ordinally, and an empty
		/// Namespace differs from a null one.
		/// </summary>
		public bool Equals(Reference other)
		{
			if (other == null)
			{
				return false;
			}
			if (object.ReferenceEquals(this, other))
			{
				return true;
			}
			return object.Equals(other._BrokerId, this._BrokerId) && object.Equals(other._Namespace, this._Namespace) && object.Equals(other._Name, this._Name) && other._Version == this._Version && other._Instance == this._Instance && object.Equals(other._MachineName, this._MachineName);
		}

		public override int GetHashCode()
		{
			// The fields are combined in the same order that Equals checks them, nesting Combine
			// five times for six values.
			return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_BrokerId), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Namespace)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Name)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Version)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Instance)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_MachineName));
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); } 
	}


	/// <summary>
	/// Source, Target and Id are all required. Each endpoint is a full Reference, so a header fixes
	/// both the broker and the application on each side.
	/// </summary>
	[global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"MultiMachineMessageHeader")]
	internal class MultiMachineMessageHeader : global::DB.ProtoBuf.IExtensible
	{
		private Reference _Source;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"Source", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public Reference Source
		{
			get { return _Source; }
			set { _Source = value; }
		}
		private Reference _Target;
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"Target", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public Reference Target
		{
			get { return _Target; }
			set { _Target = value; }
		}
		private global::DB.ProtoBuf.Common.Guid _Id;
		[global::DB.ProtoBuf.ProtoMember(3, IsRequired = true, Name = @"Id", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public global::DB.ProtoBuf.Common.Guid Id
		{
			get { return _Id; }
			set { _Id = value; }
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
			if (obj.GetType() != typeof (MultiMachineMessageHeader))
			{
				return false;
			}
			return Equals((MultiMachineMessageHeader) obj);
		}

		public bool Equals(MultiMachineMessageHeader other)
		{
			if (other == null)
			{
				return false;
			}
			if (object.ReferenceEquals(this, other))
			{
				return true;
			}
			// object.Equals forwards to the Reference.Equals(object) override, so the exact-type
			// check and six-field comparison apply to each endpoint. Two null endpoints count as
			// equal.
			return object.Equals(other._Source, this._Source) && object.Equals(other._Target, this._Target) && object.Equals(other._Id, this._Id);
		}

		public override int GetHashCode()
		{
			return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Source), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Target)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Id));
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); } 
	}

	/// <summary>
	/// Only MessageType is required. Info, Header and Message are optional and may be null, so one
	/// frame may carry any mix of broker data, a routing header and payload bytes.
	/// </summary>
	[global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"MultiMachineMessage")]
	internal class MultiMachineMessage : global::DB.ProtoBuf.IExtensible
	{
		private MultiMachineMessageType _MessageType;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"MessageType", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag)]
		public MultiMachineMessageType MessageType
		{
			get { return _MessageType; }
			set { _MessageType = value; }
		}



		private BrokerInfo _Info;
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = false, Name = @"Info", DataFormat = global::DB.ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(null)]
		public BrokerInfo Info
		{
			get { return _Info; }
			set { _Info = value; }
		}
		private MultiMachineMessageHeader _Header;
		[global::DB.ProtoBuf.ProtoMember(3, IsRequired = false, Name = @"Header", DataFormat = global::DB.ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(null)]
		public MultiMachineMessageHeader Header
		{
			get { return _Header; }
			set { _Header = value; }
		}
		/// <summary>
		/// Raw payload bytes, stored and returned by reference. It is compared with
		/// SequentialCompare and hashed with GetArrayHashCode.
		/// </summary>
		private byte[] _Message;
		[global::DB.ProtoBuf.ProtoMember(4, IsRequired = false, Name = @"Message", DataFormat = global::DB.ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(null)]
		public byte[] Message
		{
			get { return _Message; }
			set { _Message = value; }
		}
		/// <summary>
		/// Optional at field 5 and distinct from Header.Id. Frame equality checks both, because
		/// comparing headers includes Header.Id.
		/// </summary>
		private global::DB.ProtoBuf.Common.Guid _Id;
		[global::DB.ProtoBuf.ProtoMember(5, IsRequired = false, Name = @"Id", DataFormat = global::DB.ProtoBuf.DataFormat.Default), global::System.ComponentModel.DefaultValue(null)]
		public global::DB.ProtoBuf.Common.Guid Id
		{
			get { return _Id; }
			set { _Id = value; }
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
			if (obj.GetType() != typeof (MultiMachineMessage))
			{
				return false;
			}
			return Equals((MultiMachineMessage) obj);
		}

		public bool Equals(MultiMachineMessage other)
		{
			if (other == null)
			{
				return false;
			}
			if (object.ReferenceEquals(this, other))
			{
				return true;
			}
			// The checks are ordered from cheapest to most nested: the enum first, then Info and
			// Header equality, the byte comparison, and finally Id. Each one short-circuits, so a
			// MessageType mismatch skips all nested work.
			return other._MessageType == this._MessageType && object.Equals(other._Info, this._Info) && object.Equals(other._Header, this._Header) && global::DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other._Message, _Message) && object.Equals(other._Id, this._Id);
		}

		public override int GetHashCode()
		{
			// Mixes the same five fields in the order Equals checks them, using GetArrayHashCode
			// for the byte array.
			return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_MessageType), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Info)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Header)), global::DB.ProtoBuf.Common.HashCodeHelper.GetArrayHashCode(_Message)), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Id));
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); } 
	}
}
