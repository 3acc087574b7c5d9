/*
 * Delays for a span that should also count time the machine spent asleep or hibernating. On
 * Windows 8 and later, a plain Task.Delay races against the first session-unlock notification. If
 * the unlock wins, the elapsed tick count decides whether the span has already passed; if not, the
 * method delays again for the remainder by calling itself. Older systems get a plain Task.Delay.
 * The caller's token is forwarded through a shared token source, which is always cancelled on exit
 * so that the losing task is torn down.
 */
namespace BrariVan.Toolbar.Foundation.Model.SessionExpiry
{
    using System;
    using System.Reactive;
    using System.Reactive.Linq;
    using System.Reactive.Threading.Tasks;
    using System.Threading;
    using System.Threading.Tasks;

    using global::Common.Logging;

    public class DelayHelper : IDelayHelper
    {
        private static readonly ILog Log;

        private static readonly bool IsWin8OrAbove;

        private readonly IWindowsSessionService _windowsSessionService;

        static DelayHelper()
        {
            Log = LogManager.GetLogger(typeof(DelayHelper));

            var os = Environment.OSVersion;
            // Windows 8 reports NT version 6.2, so 6.2 or higher, or any major version above 6,
            // takes the unlock-aware path.
            IsWin8OrAbove = os.Platform == PlatformID.Win32NT &&
                            ((os.Version.Major == 6 && os.Version.Minor >= 2) || (os.Version.Major > 6));
        }

        public DelayHelper(IWindowsSessionService windowsSessionService)
        {
            _windowsSessionService = windowsSessionService;
        }

        public Task Delay(TimeSpan timeSpan, CancellationToken token)
        {
            if (!IsWin8OrAbove)
            {
                // OS doesn't support SessionUnlock notification
                return Task.Delay(timeSpan, token);
            }

            return DelayIncludingTimeInSleep(timeSpan, token);
        }

        private async Task DelayIncludingTimeInSleep(TimeSpan timeSpan, CancellationToken token)
        {
            var initialTickCount = Environment.TickCount;
            // Both the caller's token and the finally block cancel through this source, so either
            // task still running is stopped.
            var sharedTokenSource = new CancellationTokenSource();
            try
            {
                using (token.Register(() => sharedTokenSource.Cancel()))
                {
                    var sessionUnlockedTask = _windowsSessionService.SessionUnlocked.FirstAsync().ToTask(sharedTokenSource.Token);
                    var stdDelayTask = Task.Delay(timeSpan, sharedTokenSource.Token);
                    // WhenAny returns the first finished task; awaiting it rethrows its fault or
                    // cancellation.
                    var fired = await TaskHelper.WhenAny(stdDelayTask, sessionUnlockedTask).ConfigureAwait(false);
                    await fired;
                    // Catches the case where the caller cancelled just as one task completed
                    // normally.
                    token.ThrowIfCancellationRequested();
                    if (fired == stdDelayTask)
                    {
                        // The losing task is cancelled in finally; its exceptions are suppressed
                        // so they do not go unobserved.
                        TaskHelper.IgnoreAwait(sessionUnlockedTask.SuppressNonAwaitedExceptions());
                        Log.Debug("Standard Delay fired, no power events captured");
                        return;
                    }

                    TaskHelper.IgnoreAwait(stdDelayTask.SuppressNonAwaitedExceptions());
                }
            }
            finally
            {
                sharedTokenSource.Cancel();
            }

            // TickCount is in milliseconds. Example: span 60000 ms with an unlock after 20000 ms
            // gives a remaining delay of 40000 ms; an unlock after 70000 ms returns at once.
            var actualTickDuration = Environment.TickCount - initialTickCount;
            if (actualTickDuration >= timeSpan.TotalMilliseconds)
            {
                Log.InfoFormat("SessionUnlock event captured. Delay completed while system was in sleep or hibernating.");
                return;
            }

            var remainingTimeSpan = TimeSpan.FromMilliseconds(timeSpan.TotalMilliseconds - actualTickDuration);
            Log.InfoFormat("SessionUnlock event captured. Delaying execution for remaining {0} time.", remainingTimeSpan);
            // Each recursion starts a fresh race, so another sleep during the remainder is handled
            // the same way.
            await DelayIncludingTimeInSleep(remainingTimeSpan, token);
        }
    }
}
