/*
 * Turns low-level Windows keyboard and mouse hooks into a shared stream of user-input signals and
 * answers inactivity queries over it. The stream is created lazily on first query; creating it
 * starts a cycle that installs the hooks on the main context, holds them until a timeout, releases
 * them and installs them again. Shutdown of the toolbar cancels a token that both stops further
 * cycles and completes every inactivity stream.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Common.Logging;
using BrariVan.Toolbar.Foundation.Configuration;
using BrariVan.Toolbar.Foundation.ToolbarContext;

namespace BrariVan.Toolbar.Foundation.Model.UserInactivity
{
	[ManualRegistration]
	internal class UserInactivityService : IUserInactivityService
	{
		private static readonly ILog Log = LogManager.GetLogger<UserInactivityService>();
		private readonly Lazy<IObservable<Unit>> _userInput;
		private readonly CancellationToken _cancellationToken;
		private readonly IObservable<Unit> _cancellationRequested;
		private readonly ICommandLineArguments _commandLineArguments;

		public UserInactivityService(IToolbarContext toolbarContext, 
			ICommandLineArguments commandLineArguments)
		{
			_commandLineArguments = commandLineArguments;
			_userInput = new Lazy<IObservable<Unit>>(Init);
			var cancellationTokenSource = new CancellationTokenSource();
			_cancellationToken = cancellationTokenSource.Token;

			// Each subscriber registers a callback on the service token, so shutdown pushes one
			// value to it; the registration is the subscription's disposable.
			_cancellationRequested = Observable.Create<Unit>(observer => _cancellationToken.Register(() => observer.OnNext(Unit.Default)));

			toolbarContext.ToolbarShuttingDown += x =>
			{
				Log.InfoFormat("Stopping service");
				cancellationTokenSource.Cancel();
			};
		}

		private Subject<Unit> Init()
		{
			var subject = new Subject<Unit>();
			this.StartSubscriptionCycle(subject)
				.IgnoreAwait(Log, "Subcription to Win events failed");
			return subject;
		}

		/// <summary>
		/// Holds the hooks until the timer cancels the source. The Task.Delay then throws, the hooks
		/// are released, and a new cycle subscribes them again unless the service is stopping.
		/// </summary>
		private async Task StartSubscriptionCycle(Subject<Unit> subject)
		{
			// Hooks are held for SubscriptionRefreshTimeoutInSeconds; the timer then cancels the
			// local source, ending the infinite delay below.
			var retentionTimeout = TimeSpan.FromSeconds(_commandLineArguments.SubscriptionRefreshTimeoutInSeconds);
			var cancellationSource = new CancellationTokenSource();
			var maxTtlTimeout = Observable.Timer(retentionTimeout)
				.Subscribe(l => {cancellationSource.Cancel(); cancellationSource.Dispose();});

			IDisposable cancelHandler = null;
			if (_commandLineArguments.EnableSubscriptionProlongCancellation)
			{
				// When enabled, the recurring action disposes the pending timer and starts a fresh
				// one, pushing the hook release further out each time it runs.
				cancelHandler = RecurringTaskHelper.StartRecurring(retentionTimeout, TimeSpan.Zero, () =>
				{
					maxTtlTimeout.Dispose();
					maxTtlTimeout = Observable.Timer(retentionTimeout)
						.Subscribe(l =>
						{
							cancellationSource.Cancel();
							cancellationSource.Dispose();
						});

					return Task.CompletedTask;
				}, cancellationSource.Token);
			}

			using (cancelHandler)
			using (var _ = await SubscribeOnWinEvents(subject))
			{
				try
				{
					await Task.Delay(Timeout.Infinite, cancellationSource.Token);
				}
				catch (OperationCanceledException)
				{
				}
				Log.Info("Unsubscribing cause of timeout");
			}

			// Only the service-wide token stops the cycle; otherwise a new cycle subscribes the
			// hooks again into the same subject, so existing observers keep receiving input from
			// the new hooks.
			if (!_cancellationToken.IsCancellationRequested)
			{
				StartSubscriptionCycle(subject)
					.IgnoreAwait(Log, "Subcription to Win events failed");
			}
		}

		private static Task<IDisposable> SubscribeOnWinEvents(Subject<Unit> subject)
		{
			return TaskHelper.RunInMainContext(() =>
			{
				Log.InfoFormat("Subscribing on Windows user activity events");
				var keyboardInput = new KeyboardOrMouseInput(Native.WindowsAPI.HookType.WH_KEYBOARD_LL);
				var mouseInput = new KeyboardOrMouseInput(Native.WindowsAPI.HookType.WH_MOUSE_LL);

				Action onUserInput = () => subject.OnNext(Unit.Default);
				keyboardInput.UserInput += onUserInput;
				mouseInput.UserInput += onUserInput;

				return Disposable.Create(() =>
				{
					Log.InfoFormat("Unsubscribing from Windows user activity events");
					keyboardInput.UserInput -= onUserInput;
					mouseInput.UserInput -= onUserInput;

					keyboardInput.Dispose();
					mouseInput.Dispose();
				});
			});
		}

		public IObservable<Unit> ObserveUserInactivityAfter(TimeSpan inactivityPeriod)
		{
			// Input is prefixed with one start value and throttled, so a value passes only after a
			// full quiet period; for a 10-minute period, with input at minute 3 and none after, it
			// fires at minute 13, and with no input at all it fires at minute 10.
			var startWithDefault = new List<Unit> { Unit.Default }.ToObservable();
			var userInputAndStart = startWithDefault.Concat(_userInput.Value);

			var observableStream = userInputAndStart.Throttle(inactivityPeriod);

			return observableStream.TakeUntil(_cancellationRequested)
				.Do(_ => Log.InfoFormat("Detected user inactivity for {0}", inactivityPeriod));
		}
	}
}
