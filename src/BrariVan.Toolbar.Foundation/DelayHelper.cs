using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Common.Logging;
using Microsoft.Win32;

namespace BrariVan.Toolbar.Foundation
{
	/// <summary>
	/// Helper class provides a Task which can be delayed, also during system standby or hibernate
	/// </summary>
	internal static class DelayHelper
	{
		private static readonly  ILog Log;
		private static readonly bool IsWin8OrAbove;

        /// <summary>
        /// Works out once per process whether the OS is Windows 8 or later (NT 6.2 and up, or any
        /// major above 6). Only then is the standby-aware delay used.
        /// </summary>
        static DelayHelper()
        {
            Log = LogManager.GetLogger(typeof(DelayHelper));

            var osVersion = Environment.OSVersion;
            IsWin8OrAbove = osVersion.Platform == PlatformID.Win32NT &&
                            ((osVersion.Version.Major == 6 && osVersion.Version.Minor >= 2) ||
                            (osVersion.Version.Major > 6));
        }

        /// <summary>
		/// Creates a Task which can be awaited and delayed. 
		/// In contrast to the existing Delay classes which are using Timer, this will also fire after a system was in standby or hibernate
		/// </summary>
		/// <param name="timeSpan">Timespan for duration of delay</param>
		/// <param name="token">CancellationToken</param>
		/// <returns>A Task representing the delay</returns>
        public static Task Delay(TimeSpan timeSpan, CancellationToken token)
        {
            // On older systems this falls back to the plain timer delay, which does not count time
            // spent in standby.
            if (!IsWin8OrAbove)
            {
                return Task.Delay(timeSpan, token);
            }

            return DelayIncludingTimeInSleep(timeSpan, token);
		}

	    private static async Task DelayIncludingTimeInSleep(TimeSpan timeSpan, CancellationToken token)
	    {
			// TickCount keeps running through sleep, so the difference after resume includes the
			// time spent suspended.
			var initialTickCount = Environment.TickCount;

		    // A single source stops both the timer and the power subscription, either on the
		    // caller's cancellation or when this method leaves.
		    var sharedTokenSource = new CancellationTokenSource();

		    try
		    {
			    using (token.Register(() => sharedTokenSource.Cancel()))
			    {
				    var powerOnEventTask = GetPowerOnEvent(sharedTokenSource.Token);
				    var stdDelayTask = Task.Delay(timeSpan, sharedTokenSource.Token);

				    var fired = await TaskHelper.WhenAny(stdDelayTask, powerOnEventTask).ConfigureAwait(false);
				    // Awaiting the finished task makes its exception or cancellation surface here
				    // instead of being lost.
				    await fired;
				    // If the caller cancelled, this throws even when the timer task finished
				    // normally.
				    token.ThrowIfCancellationRequested();

				    if (fired == stdDelayTask)
				    {
					    // just to avoid possible warning "Because this call is not awaited..."
					    TaskHelper.IgnoreAwait(powerOnEventTask.SuppressNonAwaitedExceptions());
					    Log.Debug("Standard Delay fired, no power events captured");
					    return;
				    }

				    // just to avoid possible warning as above
				    TaskHelper.IgnoreAwait(stdDelayTask.SuppressNonAwaitedExceptions());
			    }
		    }
		    finally
		    {
				// cancel pending tasks
			    sharedTokenSource.Cancel();
		    }

		    // Example: with a 60000 ms delay, 45000 ms elapsed before resume leaves 15000 ms still
		    // to wait.
		    var hibernationTimeDetected = Environment.TickCount - initialTickCount;
            if (hibernationTimeDetected >= timeSpan.TotalMilliseconds)
			{
                Log.InfoFormat("Power event captured. Delay completed while system was in sleep or hibernating.");
                return;
			}

            var remainingDelayTimeSpan = TimeSpan.FromMilliseconds(timeSpan.TotalMilliseconds - hibernationTimeDetected);
            Log.InfoFormat("Power event captured. Delaying execution for remaining {0} time.", remainingDelayTimeSpan);
            // This recursive call also listens for power events, so a later sleep during the
            // remainder is counted as well.
            await Delay(remainingDelayTimeSpan, token);
		}

        /// <summary>
        /// Completes on the first Resume power event and ignores suspend or status changes.
        /// Cancelling the token removes the handler.
        /// </summary>
        private static Task GetPowerOnEvent(CancellationToken token)
        {
            return Observable
                .FromEventPattern<PowerModeChangedEventHandler, PowerModeChangedEventArgs>(
                    h => SystemEvents.PowerModeChanged += h,
                    h => SystemEvents.PowerModeChanged -= h)
                .SkipWhile(x => x.EventArgs.Mode != PowerModes.Resume)
                .FirstAsync()
                .ToTask(token);
        }
	}
}
