/*
 * Protobuf contract naming the target of a call as an application instance plus an action
 * reference, carried as fields 1 and 2. Equality and hashing both compare the two parts by value,
 * so the two methods must stay in step.
 */
using System.Diagnostics.CodeAnalysis;
using DB.ProtoBuf;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
	/// <summary>
	/// Target for a call: which application instance handles which action.
	/// </summary>
	[ProtoContract(Name=@"RouteMessage")]
	[global::System.Serializable, ExcludeFromCodeCoverage]
	internal class RouteMessage : global::DB.ProtoBuf.IExtensible
	{
		private ApplicationInstanceMessage _Application;
		/// <summary>
		/// Field number 1 is what peers match on the wire, so it must not change even if the
		/// property is renamed.
		/// </summary>
		[global::DB.ProtoBuf.ProtoMember(1, IsRequired = true, Name=@"Application", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public ApplicationInstanceMessage Application
		{
			get { return _Application; }
			set { _Application = value; }
		}
		private ActionReferenceMessage _ActionReference;
		[global::DB.ProtoBuf.ProtoMember(2, IsRequired = true, Name=@"ActionReference", DataFormat = global::DB.ProtoBuf.DataFormat.Default)]
        public ActionReferenceMessage ActionReference
		{
			get { return _ActionReference; }
			set { _ActionReference = value; }
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			// Exact type match, so an instance of a subclass never equals a plain route.
			if (obj.GetType() != typeof (RouteMessage)) return false;
			return Equals((RouteMessage) obj);
		}

		public bool Equals(RouteMessage other)
		{
			if (other == null) return false;
			if (ReferenceEquals(this, other)) return true;
			// Both parts are compared by value, so routes built separately for the same target are
			// equal and can key a dictionary.
			return Equals(other._Application, _Application) && Equals(other._ActionReference, _ActionReference);
		}

		public override int GetHashCode()
		{
			// Combines the two parts' hashes in order; any field added to Equals must join here
			// too, or equal routes may hash differently.
			return DB.ProtoBuf.Common.HashCodeHelper.Combine(
                    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<ApplicationInstanceMessage>(_Application),
				    DB.ProtoBuf.Common.HashCodeHelper.GetHashCode<ActionReferenceMessage>(_ActionReference));
		}
		private global::DB.ProtoBuf.IExtension extensionObject;
		/// <summary>
		/// Passes the field above by ref, so the helper can fill it in and later calls reuse it.
		/// </summary>
		global::DB.ProtoBuf.IExtension global::DB.ProtoBuf.IExtensible.GetExtensionObject(bool createIfMissing)
        { return global::DB.ProtoBuf.Extensible.GetExtensionObject(ref extensionObject, createIfMissing); }
	}
}
