/*
 * Value identity for an entry point of an application, built from an application id string and an
 * entry point key, both of which must be non-null. Equals and GetHashCode use the same two fields,
 * so instances work as dictionary keys. ToString joins the two with a hyphen.
 */
using System;
using System.Runtime.Serialization;
using BrariVan;
using BrariVan.Common;
using BrariVan.Common.Helpers;
using BrariVan.Shell.Contracts.Modularity;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	[Serializable]
	[DataContract(Namespace = "GarlaTro")]
	public sealed class ApplicationEntryPointDescriptor : IEquatable<ApplicationEntryPointDescriptor>
	{
		[DataMember(Name = "ApplicationId", IsRequired = true, Order = 0)]
		private readonly string _applicationId;

		/// <summary>
		/// Both members have Order 0, so the data contract serializer breaks the tie by name and
		/// writes ApplicationId first.
		/// </summary>
		[DataMember(Name = "EntryPointId", IsRequired = true, Order = 0)]
		private readonly UiKey _entryPointId;

		public ApplicationEntryPointDescriptor(string applicationId, UiKey entryPointId)
		{
			Guard.ArgumentIsNotNull(entryPointId, "entryPointId");
			Guard.ArgumentIsNotNull(applicationId, "applicationId");
			_applicationId = applicationId;
			_entryPointId = entryPointId;
		}

		public string ApplicationId
		{
			get { return _applicationId; }
		}

		public UiKey EntryPointId
		{
			get { return _entryPointId; }
		}

		public override string ToString()
		{
			return string.Format("{0}-{1}", _applicationId, _entryPointId);
		}

		public bool Equals(ApplicationEntryPointDescriptor other)
		{
			// The application ids compare ordinally and case-sensitively; the keys compare through
			// UiKey.Equals.
			if (other != null)
				return (other._applicationId.Equals(_applicationId)) && (other._entryPointId.Equals(_entryPointId));
			return false;
		}

		public override bool Equals(Object obj)
		{
			return Equals(obj as ApplicationEntryPointDescriptor);
		}

		public override int GetHashCode()
		{
			return HashCodeHelper.GetHashCode(_applicationId, _entryPointId);
		}
	}
}
