/*
 * Declares a handshake message contract with no ProtoMember fields and no Equals or GetHashCode
 * overrides, so two instances compare equal only when they are the same object.
 */
namespace BrariVan.Synapse.Messaging.Handshake
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using DB.ProtoBuf;
	using DB.ProtoBuf.Common;
	/// <summary>
	/// Implementation of VersionNotAcceptedMessage for Synapse.Messaging.Handshake.
	/// </summary>
	[global::System.Serializable, global::DB.ProtoBuf.ProtoContract(Name=@"VersionNotAcceptedMessage"), global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
	internal class VersionNotAcceptedMessage : DB.ProtoBuf.IExtensible
	{
		/// <summary>
		/// The slot goes by ref to DB.ProtoBuf.Extensible, which decides from createIfMissing
		/// whether to create the extension object.
		/// </summary>
		IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
	}
}
