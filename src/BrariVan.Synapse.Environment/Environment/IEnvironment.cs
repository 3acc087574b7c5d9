using System;
using BrariVan.Synapse.Environment.Environment.Events;
using BrariVan.Synapse.Environment.Application;
using BrariVan.Synapse.Environment.Metadata;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Environment.Environment
{
	/// <summary>
	/// Represens the environment in which the Autobahn controller operates under.
	/// </summary>
	public interface IEnvironment : IObservable<IEnvironmentEvent>, IDisposable
	{
		/// <summary>
		/// Provides control of registered applications and starting new instances.
		/// </summary>
		IApplicationControl ApplicationControl { get; }

		/// <summary>
		/// Provides an up-to-date set of metadata for all running environment
		/// applications.
		/// </summary>
		IMetadataSetProvider MetadataSetProvider { get; }

		/// <summary>
		/// Receives notifications of application connects and disconnects.
		/// </summary>
		IEventListener EventListener { get; }

		/// <summary>
		/// The environment transport interface for transferring messages
		/// between different machines. Can be null in a single-machine configuration.
		/// </summary>
		IMultiMachineTransport MultiMachineTransport { get; }

		/// <summary>
		/// Provides identifying information about an environment.
		/// </summary>
		IIdentityProvider IdentityProvider { get; }
	}

	/// <summary>
	/// Each call yields an environment that the caller owns and must dispose.
	/// </summary>
	public interface IEnvironmentFactory
	{
		/// <summary>
		/// The environment is disposable, and disposing it is left to the caller of Create.
		/// </summary>
		IEnvironment Create();
	}
}
