/*
 * Sends entry-point launches through a per-bundle state machine that can save a bundle's layout
 * checkpoint, shut its ambassador down, and on a later launch restore that checkpoint instead of
 * starting fresh. ExecuteAsync and OnSaveAndClose find or create one launcher per bundle id in a
 * concurrent dictionary, and each launcher forwards calls to its current state under a lock. The
 * initial state passes launches to the wrapped strategy. A save-and-close request moves to an
 * in-progress state that saves the checkpoint and then shuts the ambassador down. Success leads to
 * an exited state holding the checkpoint id; a canceled or failed save, or a failed shutdown,
 * returns to the initial state.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;

using Common.Logging;

using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;

using GarlaTro.Magneto.MissionControl.AmbassadorIntegration;
using GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.Contracts.Layout;
using GarlaTro.Magneto.MissionControl.Layout;
using GarlaTro.Magneto.MissionControl.UI;

namespace GarlaTro.Magneto.MissionControl.MissionControlControllerStrategies.LaunchStrategies
{
	/// <summary>
	/// MissionControlController.ILaunchEntryPointStrategy decorator, that loads checkpoint from storage for the bundle and returns already
	/// running instance if checkpoint contains and alreay running application. 
	/// </summary> 
	/// <remarks>
	/// Uses Launcher which processes entry point one by one per bundle
	/// </remarks>
	internal sealed class LaunchEntryPointStrategyCheckPointLoadDecorator : ILaunchEntryPointStrategy, IMissionControlAmbassadorObserver
	{
		private static readonly ILog Logger = LogManager.GetLogger<LaunchEntryPointStrategyCheckPointLoadDecorator>();

		private readonly ILaunchEntryPointStrategy _implementation;
		private readonly IMissionControlLayoutController _layoutController;
		private readonly ICheckPointStorage _checkPointStorage;
		private readonly IMetadataRepository _metadataRepository;
		private readonly IAmbassadorRepository _ambassadorRepository;

		private readonly TaskFactory _taskFactory;
		/// <summary>
		/// One launcher per bundle id; GetOrAdd may run its factory more than once under a race,
		/// but only one launcher is stored and returned to every caller.
		/// </summary>
		private readonly ConcurrentDictionary<string, AppBundleEntryPointLauncher> _bundleIdToLauncher = new ConcurrentDictionary<string, AppBundleEntryPointLauncher>();

		public LaunchEntryPointStrategyCheckPointLoadDecorator(
			ILaunchEntryPointStrategy implementation,
			IMissionControlLayoutController layoutController,
			ICheckPointStorage checkPointStorage,
			IMetadataRepository metadataRepository,
			IAmbassadorRepository ambassadorRepository,
			TaskFactory taskFactory)
		{
			Guard.ArgumentIsNotNull(implementation, "implementation");
			Guard.ArgumentIsNotNull(layoutController, "layoutController");
			Guard.ArgumentIsNotNull(checkPointStorage, "checkPointStorage");
			Guard.ArgumentIsNotNull(metadataRepository, "metadataRepository");
			Guard.ArgumentIsNotNull(ambassadorRepository, "ambassadorRepository");
			Guard.ArgumentIsNotNull(taskFactory, "taskFactory");

			_implementation = implementation;
			_layoutController = layoutController;
			_checkPointStorage = checkPointStorage;
			_metadataRepository = metadataRepository;
			_ambassadorRepository = ambassadorRepository;
			_taskFactory = taskFactory;
		}

		public Task<DesktopShellApplicationEntryPointInstanceDto> ExecuteAsync(DesktopShellEntryPointLaunchRequestDto launchRequest)
		{
			Logger.DebugFormat("ExecuteAsync {0}", launchRequest);

			DesktopShellApplicationEntryPointDto descriptor = launchRequest.EntryPoint;
			// The key is the bundle, not the application, so entry points of different
			// applications in one bundle share a launcher and its state.
			string bundleId = _metadataRepository.GetApplicationBundleId(descriptor.ApplicationId);
			return _bundleIdToLauncher
				.GetOrAdd(bundleId, (_) => new AppBundleEntryPointLauncher(this, bundleId))
				.ExecuteAsync(launchRequest);
		}

		public Task OnSaveAndClose(string applicationInstanceId)
		{
			Logger.DebugFormat("OnSaveAndClose applicationInstanceId={0}", applicationInstanceId);
			IAmbassadorControllerProxy ambassador;
			// Without a registered ambassador there is no bundle to key on, so the request is only
			// logged and no checkpoint is made.
			if (_ambassadorRepository.TryGetAmbassador(applicationInstanceId, out ambassador))
			{
				// The launcher is created here if this bundle was never launched through this
				// decorator, so saving can precede any launch.
				return _bundleIdToLauncher
					.GetOrAdd(ambassador.BundleId, (bundleId) => new AppBundleEntryPointLauncher(this, bundleId))
					.CreateAmbassadorCheckPointAndClose(ambassador);
			}
			Logger.WarnFormat("There is no {0} ambassador in repository.", applicationInstanceId);
			return ThreadingExtensions.TrueTask;
		}

		/// <summary>
		/// Per application bundle entry point launcher
		/// </summary>
		private class AppBundleEntryPointLauncher
		{
			private readonly LaunchEntryPointStrategyCheckPointLoadDecorator _owner;
			private readonly string _bundleId;

			/// <summary>
			/// Kept so the failure and restore paths can return to the same initial instance.
			/// </summary>
			private readonly NoCheckPointState _initialState;
			private BaseLauncherState _currentState;
			/// <summary>
			/// Guards _currentState; the state methods run while it is held, and because Monitor
			/// locks are reentrant their nested SetState calls do not deadlock.
			/// </summary>
			private readonly object _stateLock = new object();

			public AppBundleEntryPointLauncher(LaunchEntryPointStrategyCheckPointLoadDecorator owner, string bundleId)
			{
				_owner = owner;
				_bundleId = bundleId;
				_currentState = _initialState = new NoCheckPointState(this);
			}

			/// <summary>
			/// Continuations inside the states run through the owner's factory and scheduler.
			/// </summary>
			private TaskFactory TaskFactory { get { return _owner._taskFactory; } }
			private TaskScheduler Scheduler { get { return _owner._taskFactory.Scheduler; } }

			public Task<DesktopShellApplicationEntryPointInstanceDto> ExecuteAsync(DesktopShellEntryPointLaunchRequestDto launchRequest)
			{
				Logger.DebugFormat("ExecuteAsync {0}", launchRequest);
				lock (_stateLock)
				{
					// The state's own synchronous transition happens before the lock is released,
					// so the next caller already sees the new state; later transitions from async
					// continuations take the lock again via SetState.
					return _currentState.ExecuteAsync(launchRequest);
				}
			}

			public Task<string> CreateAmbassadorCheckPointAndClose(IAmbassadorControllerProxy ambassador)
			{
				Logger.DebugFormat("CreateAmbassadorCheckPointAndClose {0}", ambassador);
				lock (_stateLock)
				{
					return _currentState.CreateAmbassadorCheckPointAndClose(ambassador);
				}
			}

			private void SetState(BaseLauncherState nextState)
			{
				Logger.DebugFormat("SetState to {0}", nextState);
				lock (_stateLock)
				{
					_currentState = nextState;
				}
			}

			private abstract class BaseLauncherState
			{
				protected readonly AppBundleEntryPointLauncher Context;
				public abstract Task<DesktopShellApplicationEntryPointInstanceDto> ExecuteAsync(DesktopShellEntryPointLaunchRequestDto launchRequest);
				public abstract Task<string> CreateAmbassadorCheckPointAndClose(IAmbassadorControllerProxy ambassador);

				protected BaseLauncherState(AppBundleEntryPointLauncher context)
				{
					Context = context;
				}
			}

			private class NoCheckPointState : BaseLauncherState
			{
				public NoCheckPointState(AppBundleEntryPointLauncher context) : base(context) { }

				public override Task<DesktopShellApplicationEntryPointInstanceDto> ExecuteAsync(DesktopShellEntryPointLaunchRequestDto launchRequest)
				{
					Logger.DebugFormat("ExecuteAsync {0}", launchRequest);
					return Context._owner._implementation.ExecuteAsync(launchRequest);
				}

				public override Task<string> CreateAmbassadorCheckPointAndClose(IAmbassadorControllerProxy ambassador)
				{
					Logger.DebugFormat("CreateAmbassadorCheckPointAndClose {0}", ambassador);
					// The state is switched before the save starts, so launches and save requests
					// arriving during the save are queued behind it rather than reaching the
					// wrapped strategy.
					var nextState = new SaveCheckPointAndShutdowProgressState(Context);
					Context.SetState(nextState);
					return nextState.ShutdownWithCheckpoint(ambassador);
				}
			}

			private class SaveCheckPointAndShutdowProgressState : BaseLauncherState
			{
				/// <summary>
				/// Completes with the checkpoint id on success, is canceled when the save is
				/// canceled, and faults when the save or shutdown fails; queued launches and
				/// repeated save requests all wait on it.
				/// </summary>
				private readonly TaskCompletionSource<string> _checkPointIdProcessingTask = new TaskCompletionSource<string>();

				public SaveCheckPointAndShutdowProgressState(AppBundleEntryPointLauncher context) : base(context) { }

				public Task<string> ShutdownWithCheckpoint(IAmbassadorControllerProxy ambassador)
				{
					Logger.InfoFormat("Shutdown with checkpoint is started for ambassador application {0}", ambassador);
					Context._owner._layoutController
						.CreateApplicationBundleCheckPoint(ambassador.ApplicationInstanceId)
						.ContinueWith((saveTask) =>
						{
							if (saveTask.IsCanceled)
							{
								Logger.ErrorFormat("Shutdown with checkpoint was canceled while saving layout for ambassador application {0}, shutdown is canceled", ambassador);
								Context.SetState(Context._initialState);
								_checkPointIdProcessingTask.SetCanceled();
								return;
							}
							// The first inner exception is passed on instead of the
							// AggregateException wrapper.
							if (saveTask.Exception != null)
							{
								Logger.ErrorFormat("Shutdown with checkpoint failed to save laout for ambassador application {0}, shutdown is canceled", saveTask.Exception, ambassador);
								Context.SetState(Context._initialState);
								_checkPointIdProcessingTask.SetException(saveTask.Exception.InnerException);
								return;
							}

							Logger.InfoFormat("Shutdown with checkpoint succeeded to save checkpoint '{0}' for ambassador application {1}, starting ambassador shutdown", saveTask.Result, ambassador);

							// Shutdown starts only after the checkpoint was saved, so a running
							// application is never closed without one.
							ambassador
								.ShutdownApplicationAsync()
								.ContinueSynchronouslyWith((closeTask) =>
								{
									if (closeTask.Exception != null)
									{
										Logger.ErrorFormat("Shutdown with checkpoint failed to shutdown ambassador application {0}, shutdown is canceled", closeTask.Exception, ambassador);
										// The application is still running, so the just-saved
										// checkpoint is removed rather than left to be restored
										// later.
										Context._owner._layoutController.RemoveApplicationBundleCheckPoint(saveTask.Result);
										Context.SetState(Context._initialState);
										_checkPointIdProcessingTask.SetException(closeTask.Exception.InnerException);
										return;
									}
									Logger.InfoFormat("Shutdown with checkpoint is completed for ambassador application {0}", ambassador);
									// The state is set before the task completes so that launches
									// waiting on it re-dispatch into ExitedWithCheckPointState,
									// not this state.
									Context.SetState(new ExitedWithCheckPointState(Context, saveTask.Result));
									_checkPointIdProcessingTask.SetResult(saveTask.Result);
								}, Context.Scheduler);
						}, Context.TaskFactory);

					return _checkPointIdProcessingTask.Task;
				}

				public override Task<DesktopShellApplicationEntryPointInstanceDto> ExecuteAsync(DesktopShellEntryPointLaunchRequestDto launchRequest)
				{
					Logger.DebugFormat("ExecuteAsync {0}", launchRequest);
					// ContinueWith runs whatever the outcome, and the request goes back through
					// the owner's ExecuteAsync, so it is handled by the state current at that
					// time: the exited state on success, the initial state on failure or
					// cancellation.
					return _checkPointIdProcessingTask
						.Task
						.ContinueWith((_) => Context._owner.ExecuteAsync(launchRequest), Context.TaskFactory)
						.Unwrap(Context.Scheduler);
				}

				public override Task<string> CreateAmbassadorCheckPointAndClose(IAmbassadorControllerProxy ambassador)
				{
					Logger.DebugFormat("CreateAmbassadorCheckPointAndClose {0}", ambassador);
					// A repeated save request for the same bundle shares the outcome of the save
					// already running instead of starting a second one.
					return _checkPointIdProcessingTask.Task;
				}

			}

			private class ExitedWithCheckPointState : BaseLauncherState
			{
				private readonly string _checkPointId;

				public ExitedWithCheckPointState(AppBundleEntryPointLauncher context, string checkPointId) : base(context)
				{
					_checkPointId = checkPointId;
				}

				public override Task<DesktopShellApplicationEntryPointInstanceDto> ExecuteAsync(DesktopShellEntryPointLaunchRequestDto launchRequest)
				{
					Logger.DebugFormat("ExecuteAsync {0}", launchRequest);

					DesktopShellApplicationEntryPointDto descriptor = launchRequest.EntryPoint;
					Logger.InfoFormat("Entry point '{0}' launch is started. Checkpoint '{1}' is found for application bundle '{2}'", descriptor, _checkPointId, Context._bundleId);
					// Reset first, inside the launcher lock, so only one launch consumes the
					// checkpoint; later launches go straight to the wrapped strategy.
					Context.SetState(Context._initialState);
					IAmbassadorControllerProxy ambassador;
					// If the requested application is already running, the checkpoint is discarded
					// and the launch proceeds normally, with no restore.
					if (Context._owner._ambassadorRepository.TryGetAmbassadorByApplicationId(descriptor.ApplicationId, out ambassador))
					{
						Logger.InfoFormat("Default implementation will be used for entry point '{0}' launch since ambassador '{1}' in bundle '{2}' is alredy running", descriptor, ambassador, Context._bundleId);
						Context._owner._layoutController.RemoveApplicationBundleCheckPoint(_checkPointId);
						return Context._owner._implementation.ExecuteAsync(launchRequest);
					}

					Logger.InfoFormat("Checkpoint '{0}' is being restored for bundle {1}", _checkPointId, Context._bundleId);
					// The checkpoint is restored and then removed whether or not the requested
					// entry point is found in it.
					Context._owner._layoutController.RestoreApplicationBundleCheckPoint(_checkPointId);

					MissionControlComponentLayout layout = GetEntryPointInLayout(_checkPointId, descriptor);
					Context._owner._layoutController.RemoveApplicationBundleCheckPoint(_checkPointId);
					// When found, the result is built from the restored component's application
					// id, instance id and launch id, and no new launch is made.
					if (layout != null)
					{
						Logger.InfoFormat("Entry point '{0}' is found in checkpoint '{1}'. Skipping new entry polint launch", descriptor, _checkPointId);
						DesktopShellEntryPointInstanceDto instance = new DesktopShellEntryPointInstanceDto(descriptor.EntryPointId, layout.EntryPointLaunchId);
						return ThreadingExtensions.FromValue(new DesktopShellApplicationEntryPointInstanceDto(new DesktopShellApplicationInstanceDto(layout.ApplicationId, layout.ApplicationInstanceId), instance));
					}

					Logger.InfoFormat("Entry point '{0}' is missing in checkpoint '{1}'. Default implementation will be used for entry point launch", descriptor, _checkPointId);
					return Context._owner._implementation.ExecuteAsync(launchRequest);
				}

				public override Task<string> CreateAmbassadorCheckPointAndClose(IAmbassadorControllerProxy ambassador)
				{
					Logger.DebugFormat("CreateAmbassadorCheckPointAndClose {0}", ambassador);
					// The application has already exited with this checkpoint, so the stored id is
					// returned without saving again.
					return ThreadingExtensions.FromValue(_checkPointId);
				}

				/// <summary>
				/// Linear scan returning the first checkpoint component whose factory key equals
				/// the entry point's view factory key, or null. For example, with components keyed
				/// A and B and an entry point that maps to B, the second component is returned.
				/// </summary>
				private MissionControlComponentLayout GetEntryPointInLayout(string checkPointId, DesktopShellApplicationEntryPointDto descriptor)
				{
					var checkPointComponents = Context._owner._checkPointStorage.GetCheckPointComponents(checkPointId);
					UiKey viewFactoryKey = Context._owner._metadataRepository.GetEntryPointViewFactoryKey(descriptor);

					foreach (MissionControlComponentLayout layout in checkPointComponents)
					{
						if (layout.AmbassadorComponent.FactoryKey == viewFactoryKey) return layout;
					}
					return null;
				}
			}
		}
	}
}
