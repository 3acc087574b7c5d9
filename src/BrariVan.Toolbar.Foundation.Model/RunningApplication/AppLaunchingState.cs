/*
 * Wraps a single launch of an application instance. Launch starts the launcher's asynchronous
 * launch on the thread pool once and keeps that task in Launching, so later calls return the same
 * task. WaitFor lets code running during the launch pause it for user input. It asks the launcher
 * to hold on for this instance id, awaits the input, then asks the launcher to resume.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrariVan.Toolbar.Applications.Contracts;
using BrariVan.Toolbar.Foundation;
using BrariVan.Toolbar.Foundation.Model.AppLaunch;
using BrariVan.Toolbar.Foundation.Threading;

namespace BrariVan.Toolbar.Foundation.Model.RunningApplication
{
	internal class AppLaunchingState : IAppLaunchingState
	{
		private readonly IAppInstanceLauncher _launcher;

		public AppLaunchingState(IAppInstanceLauncher launcher, ILaunchMessage launchMessage)
		{
			_launcher = launcher;
			LaunchMessage = launchMessage;
		}

		public Task<IRunningApplication> Launch(CancellationToken cancellationToken)
		{
			// Only the first call starts a launch. Later calls get that same task, even if they
			// pass a different token.
			if (Launching == null)
			{
				Task<IRunningApplication> launchTask =
					TaskHelper.ScheduleOnThreadPool(() => _launcher.LaunchAsync(LaunchMessage, this, cancellationToken), cancellationToken)
						.SuppressNonAwaitedExceptions();
				Launching = launchTask;
			}

			return Launching;
		}

		public ILaunchMessage LaunchMessage { get; private set; }

		public Task<IRunningApplication> Launching { get; private set; }

		public void BringToFront()
		{
			_launcher.BringSplashScreenToFront();
		}

		public async Task<T> WaitFor<T>(Func<Task<T>> getUserInputFunc)
		{
			await HoldOn();
			T result = await getUserInputFunc();
			await ResumeLaunch();
			return result;
		}

		public async Task WaitFor(Func<Task> getUserInputFunc)
		{
			await HoldOn();
			await getUserInputFunc();
			await ResumeLaunch();
		}

		private Task HoldOn()
		{
			return _launcher.HoldOn(LaunchMessage.AppInstanceId);
		}

		private Task ResumeLaunch()
		{
			// The returned task completes only when the launcher invokes resumeAction. WaitFor
			// therefore finishes after the launcher has really resumed, and the callback hands
			// back the launch task.
			var tcs = new TaskCompletionSource();
			Func<Task> resumeAction = () =>
			{
				tcs.TryComplete();
				return Launching;
			};
			_launcher.ResumeLaunch(LaunchMessage.AppInstanceId, resumeAction);
			return tcs.Task;
		}
	}
}
