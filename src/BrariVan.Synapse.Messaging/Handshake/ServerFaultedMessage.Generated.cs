namespace BrariVan.Synapse.Messaging.Handshake
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using DB.ProtoBuf;
	using DB.ProtoBuf.Common;
	/// <summary>
	/// Implementation of ServerFaultedMessage for Synapse.Messaging.Handshake.
	/// </summary>
	[global::System.Serializable, global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage, global::DB.ProtoBuf.ProtoContract(Name=@"ServerFaultedMessage")]
	internal class ServerFaultedMessage : DB.ProtoBuf.IExtensible
	{
		private string _Error;
		/// <summary>
		/// Field 1 is required. Error carries the server's failure text.
		/// </summary>
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Error", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public string Error
		{
			get { return _Error; }
			set { _Error = value; }
		}
		/// <summary>Determines whether the specified System.Object is equal to the current ServerFaultedMessage.</summary>
		/// <param name="obj">The System.Object to compare with the current ServerFaultedMessage.</param>
		/// <returns>true if the specified System.Object is equal to the current ServerFaultedMessage; otherwise, false.</returns>
		/// <rank>1</rank>
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (this == obj) return true;
			// An exact type match is required; a derived type never compares equal.
			if (obj.GetType() != typeof(ServerFaultedMessage)) return false;
			return Equals((ServerFaultedMessage)obj);
		}

		/// <summary>Determines whether the specified Synapse.Messaging.Handshake.ServerFaultedMessage is equal to the current ServerFaultedMessage.</summary>
		/// <param name="other">The Synapse.Messaging.Handshake.ServerFaultedMessage to compare with the current ServerFaultedMessage.</param>
		/// <returns>true if the specified Synapse.Messaging.Handshake.ServerFaultedMessage is equal to the current ServerFaultedMessage; otherwise, false.</returns>
		/// <rank>1</rank>
		public bool Equals(ServerFaultedMessage other)
		{
			if (other == null) return false;
			if (this == other) return true;
			// object.Equals treats two null values as equal and uses ordinal string comparison
			// otherwise.
			if (!object.Equals(other._Error, _Error)) return false;
			return true;
		}

		/// <summary>Gets the hash code for this instance.</summary>
		/// <returns>A 32-bit signed integer hash code.</returns>
		[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		public override int GetHashCode()
		{
			// Hashes only Error, matching the field that Equals compares.
			return HashCodeHelper.GetHashCode<string>(_Error);
		}

		IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
	}
}
