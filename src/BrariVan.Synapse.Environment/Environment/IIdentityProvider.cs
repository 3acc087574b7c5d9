using System;

namespace BrariVan.Synapse.Environment.Environment
{
	/// <summary>
	/// Provides identifying information about an environment.
	/// </summary>
	/// <remarks>
	/// This interface can be used by the environment to extend the
	/// Autobahn Controller or its application engine.
	/// </remarks>
	public interface IIdentityProvider
	{
		/// <summary>
		/// A uniquely identifying Guid for an Autobahn Synapse environment.
		/// </summary>
		/// <remarks>
		/// The environment is responsible from maintaining and persisting this Guid.
		/// It must be shared by all machines across a multi-machine environment.
		/// </remarks>
		Guid Id { get; }

		/// <summary>
		/// The environment's current machine name of the Autobahn controller.
		/// </summary>
		string MachineName { get; }
	}
}
