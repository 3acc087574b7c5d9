/*
 * Declares an empty handshake message contract with no ProtoMember fields, so only its type is
 * sent, and unlike the field-bearing messages beside it, it keeps the default reference equality
 * of object.
 */
namespace BrariVan.Synapse.Messaging.Handshake
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using DB.ProtoBuf;
	using DB.ProtoBuf.Common;
	/// <summary>
	/// Implementation of VersionAcceptedMessage for Synapse.Messaging.Handshake.
	/// </summary>
	[global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"VersionAcceptedMessage"), global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal class VersionAcceptedMessage : DB.ProtoBuf.IExtensible
	{
		/// <summary>
		/// This explicit interface method is reachable only through an IExtensible reference, and
		/// it passes the private slot by ref so the library can fill it in place.
		/// </summary>
		IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
	}
}
