namespace BrariVan.Synapse.Messaging.Handshake
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using DB.ProtoBuf;
	using DB.ProtoBuf.Common;
	/// <summary>
	/// Implementation of ServerGreetingMessage for Synapse.Messaging.Handshake.
	/// </summary>
	[global::System.Serializable, global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage, global::DB.ProtoBuf.ProtoContract(Name=@"ServerGreetingMessage")]
	internal class ServerGreetingMessage : DB.ProtoBuf.IExtensible
	{
		private string _ServerVersion;
		/// <summary>
		/// Field 1 is required and holds the server's version string as the server sends it.
		/// </summary>
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"ServerVersion", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
		public string ServerVersion
		{
			get { return _ServerVersion; }
			set { _ServerVersion = value; }
		}
		/// <summary>Determines whether the specified System.Object is equal to the current ServerGreetingMessage.</summary>
		/// <param name="obj">The System.Object to compare with the current ServerGreetingMessage.</param>
		/// <returns>true if the specified System.Object is equal to the current ServerGreetingMessage; otherwise, false.</returns>
		/// <rank>1</rank>
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (this == obj) return true;
			// An exact type match is required; a derived type never compares equal.
			if (obj.GetType() != typeof(ServerGreetingMessage)) return false;
			return Equals((ServerGreetingMessage)obj);
		}

		/// <summary>Determines whether the specified Synapse.Messaging.Handshake.ServerGreetingMessage is equal to the current ServerGreetingMessage.</summary>
		/// <param name="other">The Synapse.Messaging.Handshake.ServerGreetingMessage to compare with the current ServerGreetingMessage.</param>
		/// <returns>true if the specified Synapse.Messaging.Handshake.ServerGreetingMessage is equal to the current ServerGreetingMessage; otherwise, false.</returns>
		/// <rank>1</rank>
		public bool Equals(ServerGreetingMessage other)
		{
			if (other == null) return false;
			if (this == other) return true;
			// object.Equals treats two null versions as equal and uses ordinal string equality
			// otherwise.
			if (!object.Equals(other._ServerVersion, _ServerVersion)) return false;
			return true;
		}

		/// <summary>Gets the hash code for this instance.</summary>
		/// <returns>A 32-bit signed integer hash code.</returns>
		[global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		public override int GetHashCode()
		{
			// Hashes the same single field that Equals compares, so equal messages have equal hash
			// codes.
			return HashCodeHelper.GetHashCode<string>(_ServerVersion);
		}

		IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
	}
}
