/*
 * An immutable pair of discovery mode and location with value equality over both fields. Default
 * and the parameterless constructor give the same values, Local location and Default mode.
 */
using System;
using JetBrains.Annotations;
using NullGuard;

namespace BrariVan.Synapse.Client
{
	public sealed class DiscoveryOptions : IEquatable<DiscoveryOptions>
	{
		[NotNull] public static readonly DiscoveryOptions Default = new DiscoveryOptions(DiscoveryMode.Default, DiscoveryLocation.Local);

		public DiscoveryOptions() : this(DiscoveryMode.Default, DiscoveryLocation.Local)
		{
		}

		public DiscoveryOptions(DiscoveryMode mode, DiscoveryLocation location)
		{
			Mode = mode;
			Location = location;
		}

		public DiscoveryMode Mode { get; private set; }
		public DiscoveryLocation Location { get; private set; }

		/// <summary>
		/// Null operands are rejected, so comparing with null through == or != throws instead of
		/// returning a result; use ReferenceEquals for null tests.
		/// </summary>
		[ContractAnnotation("left:null => stop;right:null => stop")]
		[NullGuard(ValidationFlags.Arguments)]
		public static bool operator ==(DiscoveryOptions left, DiscoveryOptions right)
		{
			return Equals(left, right);
		}

		[ContractAnnotation("left:null => stop;right:null => stop")]
		[NullGuard(ValidationFlags.Arguments)]
		public static bool operator !=(DiscoveryOptions left, DiscoveryOptions right)
		{
			return !Equals(left, right);
		}

		[ContractAnnotation("other:null => false")]
		[NullGuard(ValidationFlags.None)]
		public bool Equals(DiscoveryOptions other)
		{
			if (ReferenceEquals(null, other))
				return false;
			if (ReferenceEquals(this, other))
				return true;
			// Two distinct instances are equal only when both Mode and Location match.
			return Mode == other.Mode && Location == other.Location;
		}

		[ContractAnnotation("obj:null => false")]
		[NullGuard(ValidationFlags.None)]
		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			// Anything that is not a DiscoveryOptions is unequal; otherwise the typed Equals
			// decides.
			return obj is DiscoveryOptions && Equals((DiscoveryOptions) obj);
		}

		public override int GetHashCode()
		{
			// If Mode were 1 and Location 2, the hash is 397 XOR 2 = 399; the multiply keeps
			// swapped values from colliding.
			return ((int) Mode*397) ^ (int) Location;
		}

		public override string ToString()
		{
			return string.Format("Mode: {0}, Location: {1}", Mode, Location) ?? throw new InvalidOperationException("[NullGuard] Return value of method 'System.String BrariVan.Synapse.Client.DiscoveryOptions::ToString()' is null.");
		}
	}
}
