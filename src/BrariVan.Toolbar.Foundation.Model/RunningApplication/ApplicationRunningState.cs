/*
 * Tracks the starting and running instances of one launchable application and derives a Running,
 * Starting or Stopped state from them. LaunchInstance either reuses a running instance for
 * single-window messages or starts a new one through a fresh launcher and AppLaunchingState. When
 * launches can't run in parallel, callers share the first pending launch. A continuation on each
 * launch task moves the result into the running set and subscribes to its close event, whose
 * handler removes it again. All mutable state is guarded by locking _runningInstances, and events
 * are posted to a thread-pool queue instead of being raised inline.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.DataAccess.Analytic;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Model.AppLaunch.Web;
using BrariVan.Toolbar.Foundation.Extensions;
using BrariVan.Toolbar.Foundation.Threading;
using BrariVan.Toolbar.Foundation.Synchronization;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication
{
	internal sealed class ApplicationRunningState : IApplicationRunningState
	{
		/// <summary>
		/// Holds instances whose launch succeeded and which have not reported closing yet. Its
		/// monitor is the lock for every mutable field here.
		/// </summary>
		private readonly HashSet<IRunningApplication> _runningInstances = new HashSet<IRunningApplication>();
		private readonly ThreadPoolActionQueue _eventQueue;
		/// <summary>
		/// Launches that have not finished yet. The first entry is shared with callers whose launch
		/// may not run in parallel.
		/// </summary>
		private readonly List<IAppLaunchingState> _cachedLaunchingStates = new List<IAppLaunchingState>();
		private readonly Func<IAppInstanceLauncher> _appInstanceLauncherFactory;
		/// <summary>
		/// Counts launches begun and not yet finished, whatever their outcome. IsStarting is true
		/// while it is above zero.
		/// </summary>
		private int _startingInstancesCount;
		/// <summary>
		/// Holds the last state reported through ApplicationStateChanged. It starts at the default
		/// value of ApplicationState.
		/// </summary>
		private ApplicationState _state;
		/// <summary>
		/// CancelApplicationStart replaces this source rather than resetting it, so launches begun
		/// afterwards link to an uncancelled token.
		/// </summary>
		private CancellationTokenSource _startCancellation = new CancellationTokenSource();
		public ILaunchable Launchable { get; }

		/// <summary>
		/// Each event starts with an empty delegate, so raising it needs no null check.
		/// </summary>
		public event Action<IApplicationRunningState, IRunningApplication> ApplicationInstanceStarted = delegate { };
		public event Action<IApplicationRunningState, IRunningApplication, ApplicationClosedEventArgs> ApplicationInstanceClosed = delegate { };
		public event Action<IApplicationRunningState, ApplicationStateChangedArgs> ApplicationStateChanged = delegate { };

		public ApplicationRunningState(ILaunchable launchable,
			Func<IAppInstanceLauncher> appInstanceLauncherFactory,
			ThreadPoolActionQueue threadPoolActionQueue = null)
		{
			Argument.RequireNotNull(launchable, "launchable");
			// Callers may pass a shared queue; otherwise each running state gets its own.
			_eventQueue = threadPoolActionQueue ?? new ThreadPoolActionQueue();

			Launchable = launchable;
			_appInstanceLauncherFactory = appInstanceLauncherFactory;
		}

		public string ApplicationKey => Launchable.AppKey;

		public string ApplicationName => Launchable.Name;

		public bool IsStarting
		{
			get
			{
				// Monitor locks are reentrant, so this and the other properties can be read by
				// code that already holds the lock, such as UpdateState.
				lock (_runningInstances)
				{
					return _startingInstancesCount > 0;
				}
			}
		}

		public bool IsRunning
		{
			get
			{
				lock (_runningInstances)
				{
					return _runningInstances.Count > 0;
				}
			}
		}

		public IRunningApplication[] Instances
		{
			get
			{
				lock (_runningInstances)
				{
					return _runningInstances.ToArray();
				}
			}
		}

		public async Task<IRunningApplication> LaunchInstance(ILaunchMessage message,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			Argument.RequireNotNull(message, "message");

			IRunningApplication app = message.IsSingleWindow
				? await LaunchOrGetInstance(message, cancellationToken).ConfigureAwait(false)
				: await LaunchNewInstance(message, cancellationToken).ConfigureAwait(false);
			return app;
		}

		public async Task Close(AppClosingReason reason)
		{
			Log.DebugFormat("Closing {0}", Launchable);
			CancelApplicationStart();
			// Instances returns an array copy, so instances that close and leave the set during
			// this call don't disturb the enumeration.
			await Instances.Select(x => x.CloseApplication(reason)).WhenAll().ConfigureAwait(false);
		}

		public void CancelApplicationStart()
		{
			Log.DebugFormat("Cancelling startup of {0}", Launchable);
			// The new source is installed before the old one is cancelled. Launches linked to the
			// old token are cancelled; launches started afterwards are not.
			CancellationTokenSource cancellationTokenSource = Interlocked.Exchange(ref _startCancellation, new CancellationTokenSource());
			cancellationTokenSource.Cancel();
		}

		public void Reauthenticate()
		{
			Log.DebugFormat("Reauthenticating {0}", Launchable);
			// Each reauthentication runs on the thread pool. Failures are logged and never reach
			// the caller.
			Instances.OfType<IRunningWebApplication>().ForEach(application => 
				TaskHelper.ScheduleOnThreadPool(application.Reauthenticate).IgnoreAwait(Log, "Error updating authentication"));
		}

		public void Refresh()
		{
			Log.DebugFormat("Refreshing {0}", Launchable);
			Instances.OfType<IRunningWebApplication>().ForEach(app => app.Refresh());
		}

		public bool TryBringToFrontInstance(string appInstanceId)
		{
			IRunningApplication app;
			lock (_runningInstances)
			{
				app = Instances.FirstOrDefault(candidate => candidate.LaunchMessage.AppInstanceId == appInstanceId);
			}

			if (app != null)
			{
				app.BringToFront();
				return true;
			}

			return false;
		}

		private static readonly ILog Log = LogManager.GetLogger<ApplicationRunningState>();

		private async Task<IRunningApplication> LaunchOrGetInstance(ILaunchMessage message, CancellationToken cancellationToken)
		{
			Task<IRunningApplication> launchInstance;
			lock (_runningInstances)
			{
				// Any running instance qualifies, and the set has no defined order.
				IRunningApplication existingInstance = Instances.FirstOrDefault();
				if (existingInstance != null)
				{
					Log.InfoFormat(
						"Single-instance application {0} is already running, returning the existing instance", Launchable);

					existingInstance.TryReload(message);
					// An auto-launch only reloads the existing instance; any other referrer also
					// brings its window forward.
					if (!LaunchReferrerHelper.IsAutoLaunch(message.Referer))
						existingInstance.BringToFront();

					return existingInstance;
				}

				// LaunchNewInstance re-enters this lock. Its pending launch is registered before
				// the lock is released here, so a concurrent caller sees it.
				launchInstance = LaunchNewInstance(message, cancellationToken);
			}

			return await launchInstance.ConfigureAwait(false);
		}

		private async Task<IRunningApplication> LaunchNewInstance(ILaunchMessage message, CancellationToken instanceCancellationToken)
		{
			Log.InfoFormat("Launching new instance of {0}", Launchable);
			// The linked token fires when either CancelApplicationStart or the caller's token
			// cancels.
			using (var cancellationSource = CancellationTokenSource.CreateLinkedTokenSource(_startCancellation.Token, instanceCancellationToken))
			{
				CancellationToken cancellationToken = cancellationSource.Token;

				IAppLaunchingState launchingState;
				bool shouldBringToFront = false;

				lock (_runningInstances)
				{
					// A new launch starts when nothing is pending or parallel launches are
					// allowed. For example, a second request for a Web app while one launch is
					// pending shares that launch and brings its splash screen to the front.
					if (_cachedLaunchingStates.Count == 0 || CanLaunchInParallel( message))
					{
						IAppInstanceLauncher launcher = _appInstanceLauncherFactory();
						// The counter rises before UpdateState, so the state moves to Starting
						// unless an instance is already running.
						_startingInstancesCount += 1;

						launchingState = new AppLaunchingState(launcher, message);
						Task<IRunningApplication> launchInstance = launchingState.Launch(cancellationToken);

						_cachedLaunchingStates.Add(launchingState);
						UpdateState();

						// The continuation moves the finished launch out of the pending list and,
						// on success, into the running set.
						launchInstance.ContinueWithSynchronously(t => WhenNewInstanceStartedSafe(t, launchingState));
					}
					else
					{
						Log.InfoFormat("Application {0} is already launching, returning the existing task", Launchable);
						shouldBringToFront = true;
						launchingState = _cachedLaunchingStates.First();
					}
				}

				if (shouldBringToFront)
				{
					launchingState.BringToFront();
				}

				// Both paths await the same Launching task, so callers that share a launch get the
				// same instance or the same exception.
				return await launchingState.Launching.ConfigureAwait(false);
			}
		}

		private void WhenNewInstanceStartedSafe(Task<IRunningApplication> newInstanceTask, IAppLaunchingState launchingState)
		{
			try
			{
				// A faulted or cancelled launch gives null. The counter and the pending list are
				// still cleaned up, but nothing is added.
				IRunningApplication newInstance = newInstanceTask.Status == TaskStatus.RanToCompletion
					? newInstanceTask.Result
					: null;

				lock (_runningInstances)
				{
					_startingInstancesCount -= 1;
					_cachedLaunchingStates.Remove(launchingState);

					if (newInstance != null)
					{
						_runningInstances.Add(newInstance);

						// The started event is posted before the state-change event that
						// UpdateState may post.
						ScheduleRaiseSafe(() => ApplicationInstanceStarted(this, newInstance), "ApplicationInstanceStarted");
					}

					UpdateState();

					if (newInstance != null)
					{
						// ClosedApplicationInstance invokes a handler as soon as it is added. In
						// that case OnInstanceClosed runs right here, re-entering the lock and
						// removing the instance at once.
						newInstance.ApplicationClosed += OnInstanceClosed;
					}
					else
					{
						// Exception is null for a cancelled task, hence the null-conditional.
						Log.Warn($"Launch of {launchingState.LaunchMessage}, failed with: {newInstanceTask.Exception?.GetChainedMessage()}");
					}
				}
			}
			catch (Exception ex)
			{
				// The catch keeps a failure here from escaping the continuation; it is only
				// logged.
				Log.ErrorFormat("Unexpected exception on post-productioning new launched app instance {0}", ex, Launchable);
			}
		}

		private void UpdateState()
		{
			ApplicationStateChangedArgs eventArgs;

			lock (_runningInstances)
			{
				Log.DebugFormat(
					"State of application {0}: running instances={1}, starting new instance={2}", Launchable, _runningInstances.Count,
					IsStarting);

				ApplicationState newState;
				// Running takes precedence, so one running instance plus one starting instance
				// reports Running.
				if (IsRunning)
					newState = ApplicationState.Running;
				else if (IsStarting)
					newState = ApplicationState.Starting;
				else
					newState = ApplicationState.Stopped;

				// Unchanged states raise no event.
				if (newState == _state)
					return;

				Log.InfoFormat("State of application {0} changed from {1} to {2}", Launchable, _state, newState);

				eventArgs = new ApplicationStateChangedArgs(_state, newState);
				_state = newState;
				ScheduleRaiseSafe(() => ApplicationStateChanged(this, eventArgs), "raisingApplicationStateChanged");
			}
		}

		private void OnInstanceClosed(IRunningApplication instance, ApplicationClosedEventArgs args)
		{
			// Unsubscribing first means a repeated close notification from the same instance is
			// not handled again.
			instance.ApplicationClosed -= OnInstanceClosed;

			lock (_runningInstances)
			{
				_runningInstances.Remove(instance);
				ScheduleRaiseSafe(() => ApplicationInstanceClosed(this, instance, args), "ApplicationInstanceClosed");

				UpdateState();
			}
		}

		private void ScheduleRaiseSafe(Action action, string actionDescription)
		{
			// Handler exceptions are logged inside the posted action, so one faulty subscriber
			// doesn't propagate out of it.
			_eventQueue.Post(() =>
			{
				try
				{
					action();
				}
				catch (Exception ex)
				{
					Log.Error("Exception while raising " + actionDescription, ex);
				}
			});
		}

		private bool CanLaunchInParallel(ILaunchMessage message)
		{
			// Parallel launches are allowed only when neither the launchable nor the message is
			// single-window and the app is not of type Web.
			return !(Launchable.IsSingleWindow ||
					message.IsSingleWindow ||
					message.Launchable.Type == AppType.Web);
		}
	}
}
