using System;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Environment.Environment.Events
{
	/// <summary>
	/// Information about a connected Autobahn application.
	/// </summary>
	public sealed class AppConnectedEventArgs
	{
		/// <summary>
		/// The constructor stores both values as given without a null check. The instance id is
		/// kept apart from the reference so that it stays readable after the instance has gone.
		/// </summary>
		public AppConnectedEventArgs(IApplicationInstanceReference applicationInstanceReference, string applicationInstanceId)
		{
			ApplicationInstanceReference = applicationInstanceReference;
			ApplicationInstanceId = applicationInstanceId;
		}

		/// <summary>
		/// Unique reference of the running application instance.
		/// </summary>
		public IApplicationInstanceReference ApplicationInstanceReference { get; }

		/// <summary>
		/// Uniquely identifies the instance across multiple machines.
		/// </summary>
		public string ApplicationInstanceId { get; }
	}
}
