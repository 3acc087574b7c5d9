/*
 * Exposes the controller's entry-point launch as a WCF service in the Begin/End asynchronous
 * pattern. Begin starts the controller task and wraps it as an IAsyncResult, and End reads its
 * result. IsAvailable returns true on every call that reaches the service.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;

using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.Ambassador.Contracts.Wcf;

namespace GarlaTro.Magneto.Ambassador.Wcf
{
	/// <summary>
	/// One instance serves all calls and may run them concurrently on WCF threads, since no
	/// synchronization context is used.
	/// </summary>
	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false, IncludeExceptionDetailInFaults = true)]
	public class MagnetoAmbassadorService : IMagnetoAmbassadorService
	{
		public MagnetoAmbassadorService(IAmbassadorController controller, TaskScheduler scheduler)
		{
			_controller = controller;
			_scheduler = scheduler;
		}

		public bool IsAvailable()
		{
			return true;
		}

		public IAsyncResult BeginLaunchEntryPointAsync(LaunchEntryPointDto entryPointDescriptor, AsyncCallback callback, object asyncState)
		{
			return _controller.OpenViewFromEntryPointAsync(entryPointDescriptor.EntryPointKey, entryPointDescriptor.EntryPointInstanceId, entryPointDescriptor.SerializedInnerState).ToApm(callback, asyncState, _scheduler);
		}

		public UiKey EndLaunchEntryPointAsync(IAsyncResult completedTask)
		{
			try
			{
				// The cast holds only because ToApm hands back the controller's Task<UiKey> as the
				// IAsyncResult. Result rethrows a failed launch, which is logged and passed on to
				// WCF.
				return ((Task<UiKey>)completedTask).Result;
			}
			catch (Exception e)
			{
				Logger.Error("Error while executing method", e);
				throw;
			}
		}

		private static readonly ILog Logger = LogManager.GetLogger<MagnetoAmbassadorService>();

		private readonly IAmbassadorController _controller;
		private readonly TaskScheduler _scheduler;
	}
}
