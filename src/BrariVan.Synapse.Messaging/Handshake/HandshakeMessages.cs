/*
 * Defines the protobuf contracts used while a connection is set up: a client version and
 * serialization request, an envelope that holds a typed payload as raw bytes, a server greeting
 * with a version string, a fault with an error text, and two field-less accept and reject markers.
 * Envelope and client-version messages are read from transport bytes through static Deserialize
 * methods that hand the work to ProtoHelper. Each class with fields defines value equality and a
 * hash over exactly the fields it serializes. Every class implements IExtensible through its own
 * extension field.
 */
using DB.ProtoBuf;
using BrariVan.Synapse.Messaging.Server.Protocol;
using BrariVan.Synapse.Serialization;

namespace BrariVan.Synapse.Messaging.Handshake
{
	/// <summary>
	/// Both members are required. They use ZigZag encoding, which maps signed values to unsigned
	/// ones so that small negatives stay short: 0→0, -1→1, 1→2, -2→3.
	/// </summary>
	[global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"ClientProtocolVersionMessage")]
	[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal class ClientProtocolVersionMessage : global::DB.ProtoBuf.IExtensible
	{
		private int _Version;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"Version", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag)]
		public int Version
		{
			get { return _Version; }
			set { _Version = value; }
		}

		/// <summary>
		/// The requested SerializationKind is written at field 2 as its integer value,
		/// ZigZag-encoded like Version.
		/// </summary>
		private SerializationKind _SerializationType;
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"SerializationType", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag)]
		public SerializationKind SerializationType
		{
			get { return _SerializationType; }
			set { _SerializationType = value; }
		}

		/// <summary>
		/// Turns one complete transport frame into this type by delegating to ProtoHelper. Handling
		/// of empty or malformed input is decided there, not here.
		/// </summary>
		internal static ClientProtocolVersionMessage Deserialize(byte[] transportMessage)
		{
			return ProtoHelper.Deserialize<ClientProtocolVersionMessage>(transportMessage);
		}

		/// <summary>
		/// Accepts only objects whose runtime type is exactly ClientProtocolVersionMessage, so a
		/// derived instance with equal fields compares unequal. The null and same-reference checks
		/// run first and avoid the type lookup.
		/// </summary>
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
			if (obj.GetType() != typeof (ClientProtocolVersionMessage))
			{
				return false;
			}
			return Equals((ClientProtocolVersionMessage) obj);
		}

		/// <summary>
		/// Compares the same two fields that GetHashCode mixes, so equal instances always produce
		/// equal hashes.
		/// </summary>
		public bool Equals(ClientProtocolVersionMessage other)
		{
			if (other == null)
			{
				return false;
			}
			if (object.ReferenceEquals(this, other))
			{
				return true;
			}
			return other._Version == _Version && other._SerializationType == _SerializationType;
		}

		public override int GetHashCode()
		{
			return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Version), global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_SerializationType));
		}
		/// <summary>
		/// Backing field for IExtensible. It is passed by ref so Extensible.GetExtensionObject can
		/// assign a holder to it when createIfMissing is true.
		/// </summary>
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); } 
	}

	/// <summary>
	/// PayloadType labels the payload, and PayloadData holds that payload as an opaque byte array.
	/// Reading the content therefore takes a second parse after this envelope is read.
	/// </summary>
	[global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"EnvelopeMessage")]
	[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal class EnvelopeMessage : global::DB.ProtoBuf.IExtensible
	{
		private HandshakePayloadType _PayloadType;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"PayloadType", DataFormat = global::DB.ProtoBuf.DataFormat.ZigZag)]
		public HandshakePayloadType PayloadType
		{
			get { return _PayloadType; }
			set { _PayloadType = value; }
		}

		/// <summary>
		/// Required at field 2. It is compared through SequenceEqualHelper.SequentialCompare and
		/// hashed through GetArrayHashCode, not by array reference.
		/// </summary>
		private byte[] _PayloadData;
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name = @"PayloadData", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public byte[] PayloadData
		{
			get { return _PayloadData; }
			set { _PayloadData = value; }
		}

		/// <summary>
		/// Leaves PayloadType at the enum's zero value and PayloadData null until they are set or
		/// filled by deserialization.
		/// </summary>
		public EnvelopeMessage()
		{
		}

		/// <summary>
		/// Stores the array reference without copying it, so later writes to the caller's array
		/// change this envelope's bytes, equality and hash.
		/// </summary>
		internal EnvelopeMessage(HandshakePayloadType type, byte[] payload)
		{
			this.PayloadType = type;
			this.PayloadData = payload;
		}

		internal static EnvelopeMessage Deserialize(byte[] transportMessage)
		{
			return ProtoHelper.Deserialize<EnvelopeMessage>(transportMessage);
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
			if (obj.GetType() != typeof (EnvelopeMessage))
			{
				return false;
			}
			return Equals((EnvelopeMessage) obj);
		}

		/// <summary>
		/// Matches the enum value first, so the byte comparison only runs when the payload types
		/// agree.
		/// </summary>
		public bool Equals(EnvelopeMessage other)
		{
			if (other == null)
			{
				return false;
			}
			if (object.ReferenceEquals(this, other))
			{
				return true;
			}
			return other._PayloadType == _PayloadType && global::DB.ProtoBuf.Common.SequenceEqualHelper.SequentialCompare(other._PayloadData, _PayloadData);
		}

		public override int GetHashCode()
		{
			return global::DB.ProtoBuf.Common.HashCodeHelper.Combine(global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_PayloadType), global::DB.ProtoBuf.Common.HashCodeHelper.GetArrayHashCode(_PayloadData));
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); } 
	}

	/// <summary>
	/// Carries only an error text, held in required field 1. The public parameterless constructor
	/// leaves Error null.
	/// </summary>
	[global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"ServerFaultedMessage")]
	[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal class ServerFaultedMessage : global::DB.ProtoBuf.IExtensible
	{
		private string _Error;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"Error", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public string Error
		{
			get { return _Error; }
			set { _Error = value; }
		}

		public ServerFaultedMessage()
		{
		}

		internal ServerFaultedMessage(string error)
		{
			this.Error = error;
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
			if (obj.GetType() != typeof (ServerFaultedMessage))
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
			// object.Equals treats two null errors as equal and otherwise compares the strings
			// ordinally, so differences in case make messages unequal.
			return object.Equals(other._Error, this._Error);
		}

		public override int GetHashCode()
		{
			return global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_Error);
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); } 
	}

	/// <summary>
	/// ServerVersion is a free-form string compared the same way as ServerFaultedMessage.Error. No
	/// parsing or ordering of versions happens here.
	/// </summary>
	[global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"ServerGreetingMessage")]
	[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal class ServerGreetingMessage : global::DB.ProtoBuf.IExtensible
	{
		private string _ServerVersion;
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name = @"ServerVersion", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public string ServerVersion
		{
			get { return _ServerVersion; }
			set { _ServerVersion = value; }
		}

		public ServerGreetingMessage()
		{
		}

		internal ServerGreetingMessage(string serverVersion)
		{
			this.ServerVersion = serverVersion;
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
			if (obj.GetType() != typeof (ServerGreetingMessage))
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
			return object.Equals(other._ServerVersion, this._ServerVersion);
		}

		public override int GetHashCode()
		{
			return global::DB.ProtoBuf.Common.HashCodeHelper.GetHashCode(_ServerVersion);
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); } 
	}

	/// <summary>
	/// Declares no members, so it serializes no fields of its own. With no Equals override, two
	/// instances are equal only when they are the same object.
	/// </summary>
	[global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"VersionAcceptedMessage")]
	[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal class VersionAcceptedMessage : global::DB.ProtoBuf.IExtensible
	{
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); } 
	}

	/// <summary>
	/// Has the same shape as VersionAcceptedMessage, with no fields and reference equality; the two
	/// differ only by type.
	/// </summary>
	[global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name = @"VersionNotAcceptedMessage")]
	[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal class VersionNotAcceptedMessage : global::DB.ProtoBuf.IExtensible
	{
		private global::DB.ProtoBuf.IExtension extensionObject;
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{ return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); } 
	}
}
