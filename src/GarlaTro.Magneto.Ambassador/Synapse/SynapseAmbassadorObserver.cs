/*
 * Reports the application's component and window events to mission control through a Synapse
 * client, and relays mission control's entry-point progress as notifications. The constructor
 * starts the connection at once and keeps its task in _connected. Every call, and the notification
 * stream, is chained after that task, so nothing is sent before the connection succeeds, and a
 * failed connection fails every later call. Each call goes through Send, which runs it on the
 * given scheduler and passes any failure to the exception strategy. The static ToMessage and
 * FromMessage methods convert between descriptors and wire messages.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;

using BrariVan.Common;
using BrariVan.Common.Extensions;
using BrariVan.Shell.Contracts.Modularity;

using GarlaTro.Contracts;
using GarlaTro.Magneto.Ambassador.Contracts;
using GarlaTro.Magneto.Ambassador.Contracts.ProgressNofification;
using GarlaTro.UI.Contracts.Windows;

namespace GarlaTro.Magneto.Ambassador.Synapse
{
	/// <summary>
	/// The ambassador's observer that tells mission control over Synapse what the application
	/// opens and closes, and hands on mission control's launch progress. It connects first, with
	/// this process and the ambassador id, and every call waits for that connection. A failure is
	/// given to the exception strategy and fails the call's task.
	/// </summary>
	internal sealed class SynapseAmbassadorObserver : IAmbassadorObserver
	{
		public SynapseAmbassadorObserver(IAmbassador1Client client, Container<string> ambassadorId, IExceptionHandlingStrategy exceptionHandlingStrategy, TaskScheduler taskScheduler)
		{
			Guard.ArgumentIsNotNull(client, "client");
			Guard.ArgumentIsNotNull(exceptionHandlingStrategy, "exceptionHandlingStrategy");
			Guard.ArgumentIsNotNull(taskScheduler, "taskScheduler");

			_missionControl = client.MissionControlForAmbassador1;
			_exceptionHandlingStrategy = exceptionHandlingStrategy;
			_taskScheduler = taskScheduler;
			// Because the connection goes through Handle, a failed connection is reported to the
			// exception strategy once here, apart from each Send. The id and a flag for whether it
			// is set both go out, so an unset id is told apart from a set one.
			_connected = Handle(_missionControl.Connect2(ApplicationMessage2.NewBuilder()
				.SetProcessId(Process.GetCurrentProcess().Id)
				.SetApplicationInstanceId(ambassadorId.GetValueOrDefault(string.Empty))
				.SetHasApplicationInstanceId(ambassadorId.HasValue)
				.Build()));
		}

		public Task OnOpenComponentAsync(IAmbassadorComponentDescriptor descriptor)
		{
			Guard.ArgumentIsNotNull(descriptor, "descriptor");
			return Send(() => _missionControl.OnOpenComponent2(ToMessage(descriptor)));
		}

		public Task<bool> OnOpenWindowComponentAsync(IAmbassadorWindowComponentDescriptor descriptor)
		{
			Guard.ArgumentIsNotNull(descriptor, "descriptor");
			var message = WindowComponentMessage3.NewBuilder()
				.SetComponent(ToMessage(descriptor))
				.SetWindow(ToMessage(descriptor.Window))
				.SetWindowHandle((long)descriptor.WindowHandle)
				.SetProcessId(Process.GetCurrentProcess().Id)
				.Build();
			// The reply's Value is the answer returned to the caller; a failed call rethrows when
			// Result is read, so this task faults too.
			return Send(() => _missionControl.OnOpenWindowComponent3(message)).ContinueWith(task => task.Result.Value, _taskScheduler);
		}

		public Task OnCloseComponentAsync(UiKey componentKey)
		{
			return Send(() => _missionControl.OnCloseComponent1(ToMessage(componentKey)));
		}

		public Task OnSaveAndClose(UiKey[] entryPointInstanceIdContext)
		{
			Guard.ArgumentIsNotNull(entryPointInstanceIdContext, "entryPointInstanceIdContext");
			var message = EntryPointInstanceCollectionMessage1.NewBuilder()
				.SetEntryPoints(entryPointInstanceIdContext.Select(ToMessage).ToArray())
				.Build();
			return Send(() => _missionControl.SaveAndClose1(message));
		}

		public Task<ComponentRelatedApplicationGroupDescriptor[]> OnGetRelatedApplications(IAmbassadorComponentDescriptor descriptor)
		{
			Guard.ArgumentIsNotNull(descriptor, "descriptor");
			// Each of the reply's GroupItems is converted by FromMessage, together with its nested
			// sub-items.
			return Send(() => _missionControl.GetRelatedApplications2(ToMessage(descriptor)))
				.ContinueWith(task => task.Result.GroupItems.Select(FromMessage).ToArray(), _taskScheduler);
		}

		public Task OnRelatedApplicationLaunch(string applicationIdentifier)
		{
			Guard.ArgumentIsNotNull(applicationIdentifier, "applicationIdentifier");
			var message = RelatedApplicationIdentifierMessage1.NewBuilder().SetApplicationIdentifier(applicationIdentifier).Build();
			return Send(() => _missionControl.LaunchRelatedApplication1(message));
		}

		public IObservable<BaseNotification<ApplicationEntryPointInstanceDescriptor, ProgressReport>> OnGetEntryPointProgressNotifications()
		{
			// Subscribes to mission control's notifications only after the connection task
			// completes; a failed connection reaches subscribers as OnError.
			return _connected.ToObservable()
				.SelectMany(_ => _missionControl.GetEntryPointProgressNotifications1())
				.Select(FromMessage);
		}

		private Task<T> Send<T>(Func<Task<T>> call)
		{
			// task.Wait() rethrows a connection failure, so the call is never made and its task
			// faults. Unwrap turns the nested task into one that completes with the call's own
			// result.
			return Handle(_connected.ContinueWith(task => { task.Wait(); return call(); }, _taskScheduler).Unwrap());
		}

		private Task<T> Handle<T>(Task<T> task)
		{
			return task.ContinueWith(done =>
			{
				// A canceled task has no Exception, so the strategy isn't told, but reading Result
				// still throws and the returned task faults.
				if (done.Exception != null)
				{
					_exceptionHandlingStrategy.HandleError(done.Exception);
				}

				// For a failed task this rethrows, so the returned task faults after the strategy
				// has seen the error.
				return done.Result;
			}, _taskScheduler);
		}

		private static UiKeyMessage1 ToMessage(UiKey key)
		{
			return UiKeyMessage1.NewBuilder().SetValue(key.ToString()).Build();
		}

		private static ComponentMessage2 ToMessage(IAmbassadorComponentDescriptor descriptor)
		{
			return ComponentMessage2.NewBuilder()
				.SetComponentKey(ToMessage(descriptor.ComponentKey))
				.SetFactoryKey(ToMessage(descriptor.FactoryKey))
				.SetOwnerKey(ToMessage(descriptor.OwnerKey))
				.SetRegionKey(ToMessage(descriptor.RegionKey))
				.SetCorrelationId(ToMessage(descriptor.CorrelationId))
				.SetRootRegionKey(ToMessage(descriptor.RootRegionKey))
				.SetIsRestoredFromLayout(descriptor.IsRestoredFromLayout)
				.Build();
		}

		/// <summary>
		/// A missing title or screenshot is sent as an empty string or an empty array.
		/// </summary>
		private static WindowMessage2 ToMessage(WindowLayout window)
		{
			return WindowMessage2.NewBuilder()
				.SetLeft(window.Left.ToInt())
				.SetTop(window.Top.ToInt())
				.SetWidth(window.Width.ToInt())
				.SetHeight(window.Height.ToInt())
				.SetIsActive(window.IsActive)
				.SetTitle(window.Title ?? string.Empty)
				.SetWindowState(ToMessage(window.WindowState))
				.SetScreenshot(window.Screenshot ?? new byte[0])
				.SetShouldSkipSplashOnRestore(window.ShouldSkipSplashOnRestore)
				.Build();
		}

		private static WindowState1 ToMessage(System.Windows.WindowState state)
		{
			// Only Minimized and Maximized have their own value; every other state is sent as
			// Normal.
			switch (state)
			{
				case System.Windows.WindowState.Minimized: return WindowState1.Minimized;
				case System.Windows.WindowState.Maximized: return WindowState1.Maximized;
				default: return WindowState1.Normal;
			}
		}

		/// <summary>
		/// Recursive, because each item's sub-items are groups of the same shape. Missing item or
		/// sub-item lists count as empty.
		/// </summary>
		private static ComponentRelatedApplicationGroupDescriptor FromMessage(ComponentRelatedApplicationGroupMessage1 group)
		{
			return new ComponentRelatedApplicationGroupDescriptor(group.GroupTitle, (group.GroupItems ?? Enumerable.Empty<ComponentRelatedApplicationItemMessage1>())
				.Select(item => new ComponentRelatedApplicationDescriptor(item.ApplicationTitle, item.ApplicationIdentifier, item.Icon,
					(item.SubItems ?? Enumerable.Empty<ComponentRelatedApplicationGroupMessage1>()).Select(FromMessage).ToArray()))
				.ToArray());
		}

		private static BaseNotification<ApplicationEntryPointInstanceDescriptor, ProgressReport> FromMessage(EntryPointInstanceProgressNotificationMessage1 message)
		{
			// Read before the switch, so every kind of notification carries the same correlation
			// id from the message.
			var correlationId = UiKey.Create(message.CorrelationId.Value);
			switch (message.Kind)
			{
				case NotificationKind1.Started:
					var entryPoint = message.EntryPoint;
					return new OnStartedNotification<ApplicationEntryPointInstanceDescriptor, ProgressReport>(
						new ApplicationEntryPointInstanceDescriptor(
							new ApplicationInstanceDescriptor(entryPoint.Application.ApplicationId, entryPoint.Application.ApplicationInstanceId),
							new EntryPointInstanceDescriptor(UiKey.Create(entryPoint.EntryPointId.Value), entryPoint.EntryPointInstanceId)),
						correlationId);
				case NotificationKind1.OnNext:
					var progress = message.Progress;
					// Progress kinds other than Started and Completed map to Updated.
					var kind = progress.Kind == ProgressKind1.Started ? ProgressKind.Started
						: progress.Kind == ProgressKind1.Completed ? ProgressKind.Completed
						: ProgressKind.Updated;
					// A percentage is passed on only when the message marks one; otherwise the
					// report carries the message text alone.
					return new OnNextNotification<ApplicationEntryPointInstanceDescriptor, ProgressReport>(
						progress.IsPercentage ? new ProgressReport(kind, progress.Message, progress.Percentage) : new ProgressReport(kind, progress.Message),
						correlationId);
				case NotificationKind1.OnError:
					// Only the remote error's message crosses over, as a new
					// InvalidOperationException; its type and stack are not kept.
					return new OnErrorNotification<ApplicationEntryPointInstanceDescriptor, ProgressReport>(
						new InvalidOperationException(message.Exception.Message), correlationId);
				case NotificationKind1.OnCompleted:
					return new OnCompletedNotification<ApplicationEntryPointInstanceDescriptor, ProgressReport>(correlationId);
				default:
					// Thrown inside the Select of the notification stream, this ends that stream
					// with OnError.
					throw new ArgumentException($"Unknown notification kind: {message.Kind}", nameof(message));
			}
		}

		private readonly IMissionControlForAmbassador1Proxy _missionControl;
		private readonly IExceptionHandlingStrategy _exceptionHandlingStrategy;
		private readonly TaskScheduler _taskScheduler;
		/// <summary>
		/// Shared by every call; all sends are chained after this one connection.
		/// </summary>
		private readonly Task<VoidMessage1> _connected;
	}
}
