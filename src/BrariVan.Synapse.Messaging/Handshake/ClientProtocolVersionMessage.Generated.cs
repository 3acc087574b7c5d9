namespace BrariVan.Synapse.Messaging.Handshake
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using DB.ProtoBuf;
	using DB.ProtoBuf.Common;
	/// <summary>
	/// Implementation of ClientProtocolVersionMessage for Synapse.Messaging.Handshake.
	/// </summary>
	[global::System.Serializable, global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage, global::DB.ProtoBuf.ProtoContract(Name=@"ClientProtocolVersionMessage")]
	internal class ClientProtocolVersionMessage : DB.ProtoBuf.IExtensible
	{
		private int _Version;
		/// <summary>
		/// Field 1 is required and is encoded as a plain varint, because of TwosComplement. As a
		/// result, a negative version takes ten bytes on the wire.
		/// </summary>
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Version", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
		public int Version
		{
			get { return _Version; }
			set { _Version = value; }
		}
		private SerializationKind _SerializationType;
		/// <summary>
		/// Field 2 is required and tells the server which serialization the client wants to use
		/// after the handshake.
		/// </summary>
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"SerializationType", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
		public SerializationKind SerializationType
		{
			get { return _SerializationType; }
			set { _SerializationType = value; }
		}
		/// <summary>Determines whether the specified System.Object is equal to the current ClientProtocolVersionMessage.</summary>
		/// <param name="obj">The System.Object to compare with the current ClientProtocolVersionMessage.</param>
		/// <returns>true if the specified System.Object is equal to the current ClientProtocolVersionMessage; otherwise, false.</returns>
		/// <rank>1</rank>
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (this == obj) return true;
			// An exact type match is required; a derived type never compares equal.
			if (obj.GetType() != typeof(ClientProtocolVersionMessage)) return false;
			return Equals((ClientProtocolVersionMessage)obj);
		}

		/// <summary>Determines whether the specified Synapse.Messaging.Handshake.ClientProtocolVersionMessage is equal to the current ClientProtocolVersionMessage.</summary>
		/// <param name="other">The Synapse.Messaging.Handshake.ClientProtocolVersionMessage to compare with the current ClientProtocolVersionMessage.</param>
		/// <returns>true if the specified Synapse.Messaging.Handshake.ClientProtocolVersionMessage is equal to the current ClientProtocolVersionMessage; otherwise, false.</returns>
		/// <rank>1</rank>
		public bool Equals(ClientProtocolVersionMessage other)
		{
			if (other == null) return false;
			if (this == other) return true;
			// Both fields take part in equality, so the same version with a different
			// serialization counts as a different message.
			if (!other._Version.Equals(_Version)) return false;
			if (!other._SerializationType.Equals(_SerializationType)) return false;
			return true;
		}

		/// <summary>Gets the hash code for this instance.</summary>
		/// <returns>A 32-bit signed integer hash code.</returns>
		[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		public override int GetHashCode()
		{
			// Combines the same two fields that Equals compares.
			return HashCodeHelper.Combine(HashCodeHelper.GetHashCode<int>(_Version), HashCodeHelper.GetHashCode<SerializationKind>(_SerializationType));
		}

		IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
	}
}
