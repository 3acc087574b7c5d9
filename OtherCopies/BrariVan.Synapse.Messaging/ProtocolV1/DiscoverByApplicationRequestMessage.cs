/*
 * Defines a protobuf contract message that carries a required application reference as field 1 and
 * a discovery location as field 2, which starts as Local. Equality and hashing both use these two
 * fields, so two messages with equal contents compare equal and hash alike.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using JetBrains.Annotations;

namespace BrariVan.Synapse.Messaging.ProtocolV1
{
	using DB.ProtoBuf;
	using DB.ProtoBuf.Common;

	[Serializable,
	 ExcludeFromCodeCoverage,
	 ProtoContract(Name = "DiscoverByApplicationRequestMessage")]
	internal class DiscoverByApplicationRequestMessage : IExtensible
	{
		#region Fields
		private ApplicationReferenceMessage _Application;
		/// <summary>
		/// Starts as Local to match the DefaultValue attribute on Location, so a new instance
		/// already holds the declared default.
		/// </summary>
		private DiscoveryLocation _Location = DiscoveryLocation.Local;
		#endregion

		#region Constructors
		public DiscoverByApplicationRequestMessage()
		{}
		#endregion

		#region Public Properties
		[ProtoMember(1, IsRequired = true, Name = "Application", DataFormat = DataFormat.Default)]
		public ApplicationReferenceMessage Application
		{
			get { return _Application; }
			set { _Application = value; }
		}
		[DefaultValue(DiscoveryLocation.Local),
		 ProtoMember(2, IsRequired = false, Name = "Location", DataFormat = DataFormat.TwosComplement)]
		public DiscoveryLocation Location
		{
			get { return _Location; }
			set { _Location = value; }
		}
		#endregion

		#region Object Overrides
		public override bool Equals(object obj)
		{
			if(obj == null)
			{
				return false;
			}
			if(ReferenceEquals(this, obj))
			{
				return true;
			}
			// Exact type match, so an instance of a derived class never equals this type even with
			// identical fields.
			if(obj.GetType() != typeof(DiscoverByApplicationRequestMessage))
			{
				return false;
			}
			return Equals((DiscoverByApplicationRequestMessage)obj);
		}

		public bool Equals(DiscoverByApplicationRequestMessage other)
		{
			if(other == null)
			{
				return false;
			}

			if(ReferenceEquals(this, other))
			{
				return true;
			}

			// The static object Equals treats two null applications as equal and one null as
			// unequal.
			return
				Equals(other._Application, _Application)
					&& other._Location == _Location;
		}

		public override int GetHashCode()
		{
			return
				HashCodeHelper.Combine(
					HashCodeHelper.GetHashCode(_Application),
					HashCodeHelper.GetHashCode(_Location)
					);
		}
		#endregion

		#region Extensible
		/// <summary>
		/// Filled through the Extensible helper, which creates it only when createIfMissing is
		/// true.
		/// </summary>
		private IExtension extensionObject;
		IExtension IExtensible.GetExtensionObject(bool createIfMissing)
		{
			return Extensible.GetExtensionObject(ref extensionObject, createIfMissing);
		}
		#endregion
	}
}
