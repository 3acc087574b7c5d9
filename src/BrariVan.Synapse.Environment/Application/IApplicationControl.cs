using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrariVan.Synapse.Model.References;

namespace BrariVan.Synapse.Environment.Application
{
	/// <summary>
	/// Provides management capability over registered <see cref="IApplicationReference"/>.
	/// </summary>
	public interface IApplicationControl : IDisposable
	{
		/// <summary>
		/// Filter a collection of application references to only those that have been
		/// activated previously.
		/// </summary>
		Task<IEnumerable<IApplicationReference>> FilterAvailable(IEnumerable<IApplicationReference> applicationReferences);

		/// <summary>
		/// Reports whether the given application is handled across several machines.
		/// </summary>
		bool IsMultiMachine(IApplicationReference applicationReference);

		/// <summary>
		/// Launch an instance of the application specified.
		/// </summary>
		Task<LaunchApplicationResponse> LaunchApplication(LaunchApplicationRequest launchRequest);

		/// <summary>
		/// Passing a reference to any instance (a null InstanceId) asks about the application
		/// rather than one instance. How this is resolved is up to the implementation.
		/// </summary>
		Task<ApplicationState> GetApplicationState(RunningApplicationReference appInstanceReference);
	}
}
