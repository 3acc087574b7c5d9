using BrariVan.Shell.Contracts.Modularity;
using System;
using System.ServiceModel;

namespace GarlaTro.Magneto.Ambassador.Contracts.Wcf
{
	/// <summary>
	/// 	The <see cref="IMagnetoAmbassadorService"/> defines the IPC contract to communicate to
	/// 	the Magneto Ambassador Host process.
	/// </summary>
	[ServiceContract]
	public interface IMagnetoAmbassadorService
	{
		/// <summary>
		/// 	Tells if the service is up and available.
		/// </summary>
		/// <returns>
		/// 	True if the service is available.
		/// </returns>
		[OperationContract]
		bool IsAvailable();

		/// <summary>
		/// 	Launches an entry point.
		/// </summary>
		[OperationContract(AsyncPattern = true)]
		IAsyncResult BeginLaunchEntryPointAsync(
			LaunchEntryPointDto entryPointDescriptor,
			AsyncCallback callback,
			object asyncState);

		/// <summary>
		/// 	<see cref="BeginLaunchEntryPointAsync"/>
		/// </summary>
		/// <param name="result">
		/// 	Result of the async method call.
		/// </param>
		UiKey EndLaunchEntryPointAsync(IAsyncResult result);
	}
}
