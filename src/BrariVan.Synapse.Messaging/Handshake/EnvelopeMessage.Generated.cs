namespace BrariVan.Synapse.Messaging.Handshake
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using DB.ProtoBuf;
	using DB.ProtoBuf.Common;
	/// <summary>
	/// Implementation of EnvelopeMessage for Synapse.Messaging.Handshake.
	/// </summary>
	[global::System.Serializable, global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage, global::DB.ProtoBuf.ProtoContract(Name=@"EnvelopeMessage")]
	internal class EnvelopeMessage : DB.ProtoBuf.IExtensible
	{
		private HandshakePayloadType _PayloadType;
		/// <summary>
		/// Field 1 is required and holds the enum value, so the receiver can tell which handshake
		/// message PayloadData contains.
		/// </summary>
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"PayloadType", DataFormat = global::DB.ProtoBuf.DataFormat.TwosComplement)]
		public HandshakePayloadType PayloadType
		{
			get { return _PayloadType; }
			set { _PayloadType = value; }
		}
		private byte[] _PayloadData;
		/// <summary>
		/// Field 2 is required and carries the serialized inner message as raw bytes.
		/// </summary>
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"PayloadData", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public byte[] PayloadData
		{
			get { return _PayloadData; }
			set { _PayloadData = value; }
		}
		/// <summary>Determines whether the specified System.Object is equal to the current EnvelopeMessage.</summary>
		/// <param name="obj">The System.Object to compare with the current EnvelopeMessage.</param>
		/// <returns>true if the specified System.Object is equal to the current EnvelopeMessage; otherwise, false.</returns>
		/// <rank>1</rank>
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (this == obj) return true;
			// An exact type check means a subclass instance is never equal to an EnvelopeMessage.
			if (obj.GetType() != typeof(EnvelopeMessage)) return false;
			return Equals((EnvelopeMessage)obj);
		}

		/// <summary>Determines whether the specified Synapse.Messaging.Handshake.EnvelopeMessage is equal to the current EnvelopeMessage.</summary>
		/// <param name="other">The Synapse.Messaging.Handshake.EnvelopeMessage to compare with the current EnvelopeMessage.</param>
		/// <returns>true if the specified Synapse.Messaging.Handshake.EnvelopeMessage is equal to the current EnvelopeMessage; otherwise, false.</returns>
		/// <rank>1</rank>
		public bool Equals(EnvelopeMessage other)
		{
			if (other == null) return false;
			if (this == other) return true;
			if (!other._PayloadType.Equals(_PayloadType)) return false;
			// The payload is compared element by element, not by reference, so two separate arrays
			// with the same bytes are equal.
			if (!SequenceEqualHelper.SequentialCompare(other._PayloadData, _PayloadData)) return false;
			return true;
		}

		/// <summary>Gets the hash code for this instance.</summary>
		/// <returns>A 32-bit signed integer hash code.</returns>
		[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		public override int GetHashCode()
		{
			// The array hash is computed from the array's contents, matching the element-wise
			// Equals above. Changing PayloadData after the message is used as a hash key makes
			// that key unreachable.
			return HashCodeHelper.Combine(HashCodeHelper.GetHashCode<HandshakePayloadType>(_PayloadType), HashCodeHelper.GetArrayHashCode(_PayloadData));
		}

		/// <summary>
		/// Keeps unknown protobuf fields, so fields this client does not recognise survive when the
		/// message is deserialized and serialized again.
		/// </summary>
		IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
	}
}
