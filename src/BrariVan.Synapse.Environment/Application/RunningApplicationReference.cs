/*
 * Pairs an application reference with an optional instance id, where a null id stands for any
 * instance of that application. Match treats that null id as a wildcard, while Equals, GetHashCode
 * and the equality operators compare both parts exactly. So a wildcard reference matches every
 * instance of its application but equals only another wildcard for the same application.
 */
using System;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Environment.Application
{
	/// <summary>
	/// Identifies an application that runs as a child process of a container instance.
	/// </summary>
	/// <see cref="ApplicationReference"/>
	public sealed class RunningApplicationReference : IEquatable<RunningApplicationReference>
	{
		/// <summary>
		/// Builds the wildcard form: InstanceId stays null, so Match accepts every instance of the
		/// given application.
		/// </summary>
		public static RunningApplicationReference ToAnyInstance(IApplicationReference reference)
		{
			if (reference == null) throw new ArgumentNullException(nameof(reference));
			return new RunningApplicationReference(reference);
		}

		/// <summary>
		/// Unlike the constructor, this rejects a null instance id, so the result always names one
		/// specific instance.
		/// </summary>
		public static RunningApplicationReference ToInstance(IApplicationReference reference, string instanceId)
		{
			if (reference == null) throw new ArgumentNullException(nameof(reference));
			if (instanceId == null) throw new ArgumentNullException(nameof(instanceId));
			return new RunningApplicationReference(reference, instanceId);
		}

		public RunningApplicationReference(IApplicationReference applicationReference, string instanceId = null)
		{
			if (applicationReference == null) throw new ArgumentNullException(nameof(applicationReference));

			ApplicationReference = applicationReference;
			InstanceId = instanceId;
		}

		/// <summary>
		/// Not symmetric: a wildcard matches any instance of the same application, but a specific
		/// reference matches only the same id. Other must be non-null, because its
		/// ApplicationReference is read directly.
		/// </summary>
		public bool Match(RunningApplicationReference other) =>
			Equals(ApplicationReference, other.ApplicationReference) && (IsAnyInstance || Equals(InstanceId, other.InstanceId));

		public IApplicationReference ApplicationReference { get; }

		public string InstanceId { get; }

		public bool IsAnyInstance => InstanceId == null;

		public override string ToString() => $"{{{nameof(ApplicationReference)}: {ApplicationReference}, {nameof(InstanceId)}: {InstanceId}}}";

		#region Equals
		/// <summary>
		/// Exact comparison, so a null InstanceId equals only another null, and a wildcard never
		/// equals a specific reference.
		/// </summary>
		public bool Equals(RunningApplicationReference other)
		{
			if (other is null) return false;
			if (ReferenceEquals(this, other)) return true;

			return Equals(ApplicationReference, other.ApplicationReference) && string.Equals(InstanceId, other.InstanceId);
		}

		public override bool Equals(object obj)
		{
			if (obj is null) return false;
			if (ReferenceEquals(this, obj)) return true;

			return obj is RunningApplicationReference && Equals((RunningApplicationReference) obj);
		}

		/// <summary>
		/// A null InstanceId adds 0 to the hash, so equal references always hash alike, as Equals
		/// requires.
		/// </summary>
		public override int GetHashCode() => ((ApplicationReference != null ? ApplicationReference.GetHashCode() : 0) * 397) ^ (InstanceId != null ? InstanceId.GetHashCode() : 0);

		/// <summary>
		/// Static object.Equals returns true for two nulls and false for one null before it calls
		/// the override.
		/// </summary>
		public static bool operator ==(RunningApplicationReference left, RunningApplicationReference right) => Equals(left, right);

		public static bool operator !=(RunningApplicationReference left, RunningApplicationReference right) => !Equals(left, right);
		#endregion
	}
}
