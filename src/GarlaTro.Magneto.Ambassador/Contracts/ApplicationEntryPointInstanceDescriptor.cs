/*
 * Pairs an application instance with an entry point instance, both required. Comparison is by
 * value, through each part's own Equals and hash code.
 */
using System;
using BrariVan;
using BrariVan.Common;
using BrariVan.Common.Helpers;

namespace GarlaTro.Magneto.Ambassador.Contracts
{
	public sealed class ApplicationEntryPointInstanceDescriptor : IEquatable<ApplicationEntryPointInstanceDescriptor>
	{
		private readonly ApplicationInstanceDescriptor _application;
		private readonly EntryPointInstanceDescriptor _entryPoint;

		public ApplicationEntryPointInstanceDescriptor(ApplicationInstanceDescriptor application, EntryPointInstanceDescriptor entryPoint)
		{
			Guard.ArgumentIsNotNull(entryPoint, "entryPoint");
			Guard.ArgumentIsNotNull(application, "application");
			_application = application;
			_entryPoint = entryPoint;
		}

		public ApplicationInstanceDescriptor Application
		{
			get { return _application; }
		}

		public EntryPointInstanceDescriptor EntryPoint
		{
			get { return _entryPoint; }
		}

		/// <summary>
		/// Drops both instance ids to give the application-level identity. A new object is built on
		/// each read, and each one is equal by value to the others.
		/// </summary>
		public ApplicationEntryPointDescriptor ApplicationEntryPoint
		{ get { return new ApplicationEntryPointDescriptor(_application.ApplicationId, _entryPoint.EntryPointId);} }

		/// <summary>
		/// For application "app" with instance "2" and an entry point whose key prints as "ep" with
		/// instance "5", this gives "app(2)-ep(5)".
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}-{1}", _application, _entryPoint);
		}

		public bool Equals(ApplicationEntryPointInstanceDescriptor other)
		{
			return other != null && other._application.Equals(_application) && other._entryPoint.Equals(_entryPoint);
		}

		public override bool Equals(Object obj)
		{
			return Equals(obj as ApplicationEntryPointInstanceDescriptor);
		}

		public override int GetHashCode()
		{
			return HashCodeHelper.GetHashCode(_application, _entryPoint); 
		}
	}
}
