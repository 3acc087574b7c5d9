/*
 * Identifies a Synapse connection by its application instance reference and its instance id.
 * Equality covers both values, so descriptors compare by value and work as dictionary keys.
 */
using BrariVan.Synapse.Client;
using System;

namespace BrariVan.Toolbar.Foundation.Model.Plexus.SynapseBridge
{
	sealed class SynapseConnectionDescriptor
	{
		public SynapseConnectionDescriptor(ApplicationInstanceReference reference, string applicationInstanceId)
		{
			Reference = reference;
			ApplicationInstanceId = applicationInstanceId;
		}

		public ApplicationInstanceReference Reference { get; }

		public string ApplicationInstanceId { get; }

		/// <summary>
		/// The static object.Equals handles a null Reference on either side, and the id comparison
		/// is ordinal and case-sensitive.
		/// </summary>
		private bool Equals(SynapseConnectionDescriptor other)
		{
			return Equals(Reference, other.Reference) && string.Equals(ApplicationInstanceId, other.ApplicationInstanceId);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			return obj is SynapseConnectionDescriptor && Equals((SynapseConnectionDescriptor) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Null fields hash as 0, so two descriptors with both fields null are equal and
				// both hash to 0. The unchecked block lets the multiply by 397 wrap instead of
				// throwing.
				return ((Reference != null ? Reference.GetHashCode() : 0)*397) ^ (ApplicationInstanceId != null ? ApplicationInstanceId.GetHashCode() : 0);
			}
		}

		public override string ToString()
		{
			return $"{nameof(Reference)}: {Reference}, {nameof(ApplicationInstanceId)}: {ApplicationInstanceId}";
		}
	}
}
