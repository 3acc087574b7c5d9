/*
 * Declares a ProtocolV1 message contract that serializes no fields of its own, so a receiver
 * learns only its type, and its equality stays the default reference comparison of object.
 */
namespace BrariVan.Synapse.Messaging.ProtocolV1
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using DB.ProtoBuf;
	using DB.ProtoBuf.Common;
	/// <summary>
	/// Implementation of AuthenticationSucceededMessage for Synapse.Messaging.ProtocolV1.
	/// </summary>
	[global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"AuthenticationSucceededMessage"), global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal class AuthenticationSucceededMessage : DB.ProtoBuf.IExtensible
	{
		/// <summary>
		/// As an explicit IExtensible member it is hidden from the class's public surface, and it
		/// hands the extensionObject field by ref so the library can store into it.
		/// </summary>
		IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
	}
}
