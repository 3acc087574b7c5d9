/*
 * Declares a ProtocolV1 message contract that has no ProtoMember fields, and since it overrides
 * neither Equals nor GetHashCode, instances compare by reference.
 */
namespace BrariVan.Synapse.Messaging.ProtocolV1
{
	using System;
	using System.Diagnostics.CodeAnalysis;
	using DB.ProtoBuf;
	using DB.ProtoBuf.Common;
	/// <summary>
	/// Implementation of ReadyMessage for Synapse.Messaging.ProtocolV1.
	/// </summary>
	[global::System.Serializable, global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage, global::DB.ProtoBuf.ProtoContract(Name=@"ReadyMessage")]
	internal class ReadyMessage : DB.ProtoBuf.IExtensible
	{
		/// <summary>
		/// Callers reach this only through IExtensible, and the field goes by ref so the library
		/// can fill it directly.
		/// </summary>
		IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
	}
}
