using System;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Environment.Environment.Events
{
	/// <summary>
	/// Information about a disconnected Autobahn application.
	/// </summary>
	public sealed class AppDisconnectedEventArgs
	{
		/// <summary>
		/// The constructor stores both values as given without a null check. The instance id is
		/// kept apart from the reference, which may no longer point at a live instance.
		/// </summary>
		public AppDisconnectedEventArgs(IApplicationInstanceReference applicationInstanceReference, string applicationInstanceId)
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
