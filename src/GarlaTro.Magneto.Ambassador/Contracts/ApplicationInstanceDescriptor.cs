/*
 * Identifies a running application by its id plus an instance id, with value equality over both
 * strings.
 */
using System;
using BrariVan;
using BrariVan.Common;
using BrariVan.Common.Helpers;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	public sealed class ApplicationInstanceDescriptor : IEquatable<ApplicationInstanceDescriptor>
	{
		private readonly string _applicationId;
		private readonly string _applicationInstanceId;

		/// <summary>
		/// Uses an empty instance id. The result equals any other descriptor of the same
		/// application made this way or given an explicit empty string.
		/// </summary>
		public ApplicationInstanceDescriptor(string applicationId)
			: this(applicationId, string.Empty)
		{ }

		public ApplicationInstanceDescriptor(string applicationId, string applicationInstanceId)
		{
			// Null is rejected for either id.
			Guard.ArgumentIsNotNull(applicationId, "applicationId");
			Guard.ArgumentIsNotNull(applicationInstanceId, "applicationInstanceId");
			_applicationId = applicationId;
			_applicationInstanceId = applicationInstanceId;
		}

		public string ApplicationId
		{
			get { return _applicationId; }
		}

		public string ApplicationInstanceId
		{
			get { return _applicationInstanceId; }
		}

		public override string ToString()
		{
			// Example: ("app", "") prints "app", while ("app", "2") prints "app(2)".
			return string.IsNullOrEmpty(_applicationInstanceId) ? _applicationId : string.Format("{0}({1})", _applicationId, _applicationInstanceId);
		}

		public bool Equals(ApplicationInstanceDescriptor other)
		{
			// Strings compare ordinally through ==; a null other gives false.
			return other != null && other._applicationId == _applicationId && other._applicationInstanceId == _applicationInstanceId;
		}

		public override bool Equals(Object obj)
		{
			return this.Equals(obj as ApplicationInstanceDescriptor);
		}

		public override int GetHashCode()
		{
			return HashCodeHelper.GetHashCode(_applicationId, _applicationInstanceId);
		}
	}
}
