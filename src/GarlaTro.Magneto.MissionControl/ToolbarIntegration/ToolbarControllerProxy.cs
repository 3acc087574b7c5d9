/*
 * Forwards toolbar calls from mission control to the desktop shell service provider, rejecting
 * null arguments first. Entry point launching is the one path with extra logic. The provider's
 * progress stream may be tapped by an observer from the factory, is turned into a task, and is
 * raced against a per-application cancellation source. Those sources live in a lock-guarded
 * dictionary keyed by application descriptor. A source is created on first launch and is completed
 * and removed when either shutdown notification arrives, which makes a pending launch task for
 * that application end with OperationCanceledException.
 */
using DesktopShell = GarlaTro.Magneto.MissionControl.Contracts;
using GarlaTro.Magneto.MissionControl.UI;
using BrariVan.Common;
using System;
using GarlaTro.Magneto.MissionControl.Contracts.ToolbarIntegration;
using Common.Logging;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;

namespace GarlaTro.Magneto.MissionControl.ToolbarIntegration
{
    internal sealed class ToolbarControllerProxy : IToolbarControllerProxy
    {
        private static readonly ILog Logger = LogManager.GetLogger<ToolbarControllerProxy>();
		private readonly DesktopShell.IDesktopShellServiceProvider _toolbarForMissionControlServiceFacade;
		private readonly IMissionControlEntryPointInstanceProgressObserverFactory _observerFactory;
		private readonly TaskFactory _taskFactory;
		/// <summary>
		/// One completion source per application descriptor, matched by the descriptor's own
		/// equality; the only value ever set is true. Launch and shutdown calls share it, so every
		/// access takes a lock on the dictionary itself.
		/// </summary>
		private readonly Dictionary<DesktopShell.DesktopShellApplicationInstanceDto, TaskCompletionSource<bool>> _applicationCancellations;
		
		public ToolbarControllerProxy(DesktopShell.IDesktopShellServiceProvider toolbarForMissionControlServiceFacade, IMissionControlEntryPointInstanceProgressObserverFactory observerFactory, TaskFactory taskFactory)
		{
		    Guard.ArgumentIsNotNull(taskFactory, "taskFactory");
		    Guard.ArgumentIsNotNull(observerFactory, "observerFactory");
			_toolbarForMissionControlServiceFacade = toolbarForMissionControlServiceFacade;
			_observerFactory = observerFactory;
			_taskFactory = taskFactory;
			_applicationCancellations = new Dictionary<DesktopShell.DesktopShellApplicationInstanceDto, TaskCompletionSource<bool>>();
		}

		public void CloseApplication(DesktopShell.DesktopShellApplicationInstanceDto descriptor)
		{
		    Guard.ArgumentIsNotNull(descriptor, "descriptor");
            _toolbarForMissionControlServiceFacade.CloseApplication(descriptor);
		}

		public IObservable<DesktopShell.DesktopShellMetadataDto> GetMetadata()
		{
			return _toolbarForMissionControlServiceFacade.GetMetadata();
		}

		public void OnOpenView(DesktopShell.DesktopShellOpenViewEventDto descriptor)
		{
		    Guard.ArgumentIsNotNull(descriptor, "descriptor");
			_toolbarForMissionControlServiceFacade.OnOpenView(descriptor);
		}

        public void OnCloseView(DesktopShell.DesktopShellCloseViewEventDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, "descriptor");
			_toolbarForMissionControlServiceFacade.OnCloseView(descriptor);
        }

		public void OnCloseEntryPoint(DesktopShell.DesktopShellEntryPointClosedEventDto descriptor)
		{
		    Guard.ArgumentIsNotNull(descriptor, "descriptor");
			_toolbarForMissionControlServiceFacade.OnEntryPointClosed(descriptor);
		}

		public void OnOpenEntryPoint(DesktopShell.DesktopShellApplicationEntryPointInstanceDto descriptor)
		{
		    Guard.ArgumentIsNotNull(descriptor, "descriptor");
			_toolbarForMissionControlServiceFacade.OnEntryPointLaunched(descriptor);
		}

        public void OnFaultedEntryPoint(DesktopShell.DesktopShellEntryPointLaunchFailedEventDto descriptor)
        {
		    Guard.ArgumentIsNotNull(descriptor, "descriptor");
            _toolbarForMissionControlServiceFacade.OnEntryPointLaunchFailed(descriptor);
        }

		public Task OnBeginOpenEntryPointAsync(DesktopShell.DesktopShellEntryPointLaunchingEventDto descriptor)
		{
		    Guard.ArgumentIsNotNull(descriptor, "descriptor");
            // Without DefaultIfEmpty, ToTask would fault on a progress stream that completes with
            // no items. The resulting task is then tied to the cancellation of
            // descriptor.EntryPoint.Application, so that path must be non-null.
            return WithApplicationCancellationAsync(OnBeginOpenEntryPoint(descriptor).DefaultIfEmpty().ToTask(), descriptor.EntryPoint.Application);
		}
        
        public void OnBeginApplicationShutdown(DesktopShell.DesktopShellApplicationInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, "descriptor");
            // Completes the application's cancellation source. A later OnApplicationShutdown for
            // the same descriptor finds no entry and does nothing.
            CancelApplication(descriptor);
        }
        
        public void OnApplicationShutdown(DesktopShell.DesktopShellApplicationInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, "descriptor");
            CancelApplication(descriptor);
        }
        
        public Task<DesktopShell.DesktopShellEntryPointRelatedApplicationGroupDescriptorDto[]> GetRelatedApplications(DesktopShell.DesktopShellApplicationEntryPointInstanceDto descriptor)
        {
            Guard.ArgumentIsNotNull(descriptor, "descriptor");
            return _toolbarForMissionControlServiceFacade.GetRelatedApplications(descriptor);
        }

        public Task LaunchRelatedApplication(string applicationIdentifier)
		{
			Guard.ArgumentIsNotEmpty(applicationIdentifier, "applicationIdentifier");
			return _toolbarForMissionControlServiceFacade.LaunchRelatedApplication(applicationIdentifier);
		}
        
        public Task WriteMissionControlLayout(string layout)
		{
			Guard.ArgumentIsNotNull(layout, "layout");
			return _toolbarForMissionControlServiceFacade.WriteMissionControlLayout(layout);
		}
		
		public Task<string> ReadMissionControlLayout()
		{
			return _toolbarForMissionControlServiceFacade.ReadMissionControlLayout();
		}

		private IObservable<DesktopShell.DesktopShellProgressDto> OnBeginOpenEntryPoint(DesktopShell.DesktopShellEntryPointLaunchingEventDto descriptor)
		{
			Guard.ArgumentIsNotNull(descriptor, "descriptor");
			IObserver<DesktopShell.DesktopShellProgressDto> observer;
			// When the factory supplies an observer, Do passes each progress item, error and
			// completion to it as the stream is consumed, without altering the stream. Otherwise
			// the provider's stream is returned as is.
			if (_observerFactory.TryCreate(descriptor, out observer))
			{
				return _toolbarForMissionControlServiceFacade.OnEntryPointLaunching(descriptor).Do(observer);
			}
			
			return _toolbarForMissionControlServiceFacade.OnEntryPointLaunching(descriptor);
		}

		private Task WithApplicationCancellationAsync(Task task, DesktopShell.DesktopShellApplicationInstanceDto descriptor)
		{
			var applicationCancellation = GetApplicationCancellation(descriptor);
			// Continues as soon as either the launch task or the cancellation task finishes. In
			// this class only CancelApplication completes the cancellation task.
			return _taskFactory.ContinueWhenAny(new[] { task, applicationCancellation.Task }, _ =>
			{
				// Cancellation is checked first, so if both have finished, the launch reports
				// cancellation rather than its own outcome.
				if (applicationCancellation.Task.IsCompleted && applicationCancellation.Task.Result)
				{
					Logger.InfoFormat("On begin launch entry point {0} cancelled", descriptor);
					throw new OperationCanceledException();
				}

				// A faulted launch rethrows its first inner exception, so callers see the original
				// type instead of an AggregateException. A launch that completed or was canceled
				// leaves the returned task successful.
				if (task.Exception != null)
				{
					Logger.InfoFormat("On begin launch entry point {0} error {1}", descriptor, task.Exception.InnerException);
					throw task.Exception.InnerException;
				}
			});
		}
		
		private TaskCompletionSource<bool> GetApplicationCancellation(DesktopShell.DesktopShellApplicationInstanceDto descriptor)
		{
			// Returns the existing source, or adds a new one under the lock. Concurrent launches
			// for the same application therefore share one source, and a single shutdown cancels
			// them all.
			lock (_applicationCancellations)
			{
				TaskCompletionSource<bool> applicationCancellation;
				if (!_applicationCancellations.TryGetValue(descriptor, out applicationCancellation))
				{
					applicationCancellation = new TaskCompletionSource<bool>();
					_applicationCancellations.Add(descriptor, applicationCancellation);
				}
				
				return applicationCancellation;
			}
		}
		
		private void CancelApplication(DesktopShell.DesktopShellApplicationInstanceDto descriptor)
		{
			TaskCompletionSource<bool> applicationCancellation;
			lock (_applicationCancellations)
			{
				// No entry means no launch has registered a source since creation or since the
				// last cancellation, so there is nothing to complete.
				if (!_applicationCancellations.TryGetValue(descriptor, out applicationCancellation))
				{
					return;
				}
				
				_applicationCancellations.Remove(descriptor);
			}

			// Completing outside the lock stops continuations that run synchronously from
			// executing while the lock is held. Because the entry was removed first, a later
			// launch gets a fresh, uncompleted source.
			applicationCancellation.TrySetResult(true);
		}
    }
}
